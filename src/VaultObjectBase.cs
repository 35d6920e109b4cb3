namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>VaultObjectBase is a generic clase from which all VaultObjects within 
	/// the Vault.Toolkit will derive.
	/// </summary>
	public abstract class VaultObjectBase : iMessageReporter
	{
		#region Constructor

		/// <summary>
		/// Class Constructor. 
		/// </summary>
		public VaultObjectBase() 
		{
			// Created here so derived objects can add message parameters without checking for
			// null.
			messageParams = new VaultHashtable();
		}
		
		#endregion
		
		#region Protected Members

		/// <summary>Stores widely used messages in all the vaultobject </summary>
		protected VaultHashtable messageParams;	

		/// <summary>Number of the last message.</summary>
		protected int messageNumber = 0;

		/// <summary>Text of the last message.</summary>
		protected string messageText = "";

		/// <summary>Resource key of the last message.</summary>
		protected string messageCode = "";

		/// <summary>Key identifying the connection string in the configuration.</summary>
		protected string connectionStringKey = "";

		#endregion

		#region iMessageReporter interface
		
		/// <summary>
		/// This method implements the inherited member of 
		///	in iMessageReporter.
		/// </summary>
		public virtual int MessageNumber
		{
			get 
			{
				return messageNumber;
			}
		}

		/// <summary>
		/// This method implements the inherited member of 
		///	in iMessageReporter.
		/// </summary>
		public virtual string MessageText
		{
			get 
			{
				// The text always comes from the resource lookup by code and parameters, not from
				// the messageText field.
				return LocalizationHelper.GetMessage(messageCode, messageParams);
			}
		}

		public virtual string MessageCode
		{
			get
			{
				return messageCode;
			}
		}

		public virtual VaultHashtable MessageParams
		{
			get
			{
				return messageParams;
			}            
		}
	#endregion

        #region iVaultObject interface

	/// <summary>
	/// This method gets/sets the Key value which is used to identify the connectionstring in the Web Config.
	/// </summary>
	public virtual string ConnectionStringKey
	{
	    get
	    {
		return connectionStringKey;
	    }
	    set
	    {
		connectionStringKey = value;
	    }
        }

		#endregion

		#region VaultObject Specific Declarations
		public class Messages 
		{
			public const int Success = 0;
			public const int OperationFailed = 1000;

			public const int InvalidData = 100;
		}
		#endregion

	}
}
