namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// Summary description for Enumerations.
	/// </summary>
	public class Enumerations
	{
		/// <summary>
		/// Constructor for the Enumerations class.
		/// </summary>
		public Enumerations()
		{
		}

		/// <summary>
		/// Three boolean states enumeration (Used for Search [after XML deserialization])
		/// </summary>
		public enum BooleanStates
		{
			/// <summary> True </summary>
			True = 1,
			/// <summary> False </summary>
			False = 2,

			/// <summary> Ignore  </summary>
			Ignore = 3
		}
	}
}
