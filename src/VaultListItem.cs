namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// list item for Select HTML elements.
	/// </summary>
	public class VaultListItem 
	{
		/// <summary>
		/// value for html option element
		/// </summary>
		private string value;
		/// <summary>
		/// text for html option element
		/// </summary>
		private string text;
		/// <summary>
		/// help text for html option element
		/// </summary>
		private string helpText;
		/// <summary>
		/// Key identifying the data connection to use.
		/// </summary>
		protected string connectionStringKey = "";

		/// <summary>
		/// constructor for the VaultListItem object.
		/// </summary>
		public VaultListItem() {}
		#region Properties

		/// <summary>
		/// Gets or sets the data connection key to use.
		/// </summary>
		public virtual string ConnectionStringKey
		{
			get {return connectionStringKey;}
			set {connectionStringKey = value;}
		}
		/// <summary>
		/// gets or sets the value to use for the option element.
		/// </summary>
		public string Value
		{
			// Inside the getter, 'value' is the field, because only the setter has the implicit
			// parameter of that name. The setter therefore needs 'this.'.
			get {return value;}
			set {this.value=value;}
		}
		/// <summary>
		/// gets or sets the test to use on the option element.
		/// </summary>
		public string Text
		{
			get {return text;}
			set {text = value;}
		}
		/// <summary>
		/// gets or sets the help text provided with the option element.
		/// </summary>
		public string HelpText
		{
			get {return helpText;}
			set {helpText = value;}
		}
		#endregion
	}
}
