namespace Obvifen.PRIVAVEX.Vault.Toolkit
{	
	/// <summary> 
	/// The abstract Factory class.  The concrete, or  
	/// derived factories, hold the information for deciding
	/// which concrete object to instantiate for a given propertytype value.
	/// </summary>
	public abstract class Factory
	{
		#region Constructor
		/// <summary>Class Constructor.</summary>
		protected Factory()
		{
		}
		#endregion

		/// <summary>The factory last set; null until one is set or after a reset to default.</summary>
		private static Factory currentFactory = null;

		#region Static Methods

		/// <summary>
		/// This object gets the current parser being used in the Factory 
		/// and is used for methods that require xml (like save).
		/// </summary>
		/// <returns>The factory that was used to retrieve the current object.</returns> 
		public static Factory GetCurrentFactory()
		{
			return currentFactory;
		}

		/// <summary>
		/// This method is used to set the current factory.
		/// MUST be called before saving methods and after any of the Get methods 
		/// are used.
		/// </summary>
		/// <param name="factory">The factory that is holding onto the information about the last 
		///	object that was parsed with it.</param>
		public void SetCurrentFactory(Factory factory)
		{
			currentFactory = factory;
		}

		/// <summary>
		/// Returns the current factory being used.
		/// </summary>
		public static Factory CurrentFactory
		{
			get
			{
				return currentFactory;
			}
		}

		/// <summary>
		/// This method sets the current factory to the default factory
		/// </summary>
		public static void SetCurrentFactoryToDefault()
		{
			// The toolkit has no default factory, so none is kept.
			currentFactory = null;
		}

		#endregion
	}	
}
