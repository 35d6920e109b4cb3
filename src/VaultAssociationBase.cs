using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit{
	/// <summary>
	/// Base for an entity that links two records through an association row. Loaded, and so Save,
	/// depends only on associationId being non-zero, so an inheritor must keep that field at zero
	/// until a row exists.
	/// </summary>
	public abstract class VaultAssociationBase : iMessageReporter{
		/// <summary>
		/// Cleared at the start of each Save and Delete, so the validators and success paths add
		/// their placeholders without meeting keys from an earlier call.
		/// </summary>
		protected VaultHashtable messageParams;
		/// <summary>
		/// Base class to manage a common task of managing two records in an association table. The inheritor must implement 3 Abstract Properties
		/// FIRSTIDFIELD, SECONDIDFIELD, and ASSOCIATIONIDFIELD which are the names of the ID fields in the database. The FIRSTIDFIELD must also be the
		/// name of the parameter in all stored procedures used by this base class. Also, 23.2 introduces the ability to remove and save items within
		/// the context of a transaction. This allows those events to be treated as atomic.
		/// </summary>
		/// 

		#region Editable Members

		protected int firstId = 0;
		/// <summary>
		/// Zero means unassigned. The IsValid checks reject zero, so zero can never be a real key
		/// for either side.
		/// </summary>
		protected int secondId = 0;
		/// <summary>
		/// Zero means no stored association row. Loaded reads this, and SaveNew fills it from the
		/// returned identity.
		/// </summary>
		protected int associationId = 0;
		protected bool selected = true;
		protected string connectionStringKey = "";

		/// <summary>
		/// The message fields are only written on success or on a failed validation. After a silent
		/// validation failure in Delete or Save, they are the only sign that nothing ran.
		/// </summary>
		protected int messageNumber = 0;
		protected string messageText = "";
		protected string messageCode = "";

		#endregion

		#region Abstract Properties

		/// <summary>
		/// Name of the field in the association table that links to the parent record.
		/// </summary>
		protected abstract string FIRSTIDFIELD
		{
			get;
		}

		/// <summary>
		/// Name of the field in the association table that links to the child record.
		/// </summary>
		protected abstract string SECONDIDFIELD
		{
			get;
		}

		/// <summary>
		/// Name of the field that holds the unique ID for an association record.
		/// </summary>
		protected abstract string ASSOCIATIONIDFIELD
		{
			get;
		}

		/// <summary>
		/// Name of the field parameter in the save existing, save new, and delete
		/// stored procedures that corresponds to the parent ID table.
		/// </summary>
		protected abstract string FIRSTIDPARAM
		{
			get;
		}

		/// <summary>
		/// Name of the field parameter in the save existing, save new, and delete
		/// stored procedures that corresponds to the child ID table.
		/// </summary>
		protected abstract string SECONDIDPARAM
		{
			get;
		}

		/// <summary>
		/// Name of the primary key parameter for the association table in the 
		/// save existing, save new, and delete stored procedures.
		/// </summary>
		protected abstract string ASSOCIATIONIDPARAMETER
		{
			get;
		}

		/// <summary>
		/// Name of the save existing stored procedure.
		/// </summary>
		protected abstract string SP_SAVEEXISTINGNAME
		{
			get;
		}


		/// <summary>
		/// Name of the save new stored procedure.
		/// </summary>
		protected abstract string SP_SAVENEWNAME
		{
			get;
		}

		/// <summary>
		/// Name of the delete stored procedure.
		/// </summary>
		protected abstract string SP_DELETENAME
		{
			get;
		}

		#endregion
		#region Constructor

		/// <summary>
		/// messageParams must exist before any validation method runs, because those methods add to
		/// it.
		/// </summary>
		public VaultAssociationBase()
		{
			messageParams = new VaultHashtable();
		}//end constructor

		#endregion

		#region Properties

		/// <summary>
        /// Returns/is a string that is the database connection assigned to the object.
		/// </summary>
		public virtual string ConnectionStringKey
		{
			get
			{
				return(connectionStringKey);
			}
			set
			{
				connectionStringKey = value;
			}
		}//end property ConnectionString

		/// <summary>
		/// Returns/is an integer that is the primary key of the association record.
		/// </summary>
		public virtual int AssociationId
		{
			get
			{
				return(associationId);			
			}
			set
			{
				associationId = value;
			}
		}//end property AssociationId


		/// <summary>
		/// Returns/is a Boolean to state if the possible child table record is searched or not.
		/// </summary>
		public virtual bool Selected
		{
			get
			{
				return(selected);
			}
			set
			{
				selected = value;
			}
		}//end property Selected


		/// <summary>
		/// Returns/is a Boolean to state if there is a loaded association record.
		/// </summary>
		public virtual bool Loaded
		{
			get
			{
					// A non-zero id is the only test, so setting AssociationId by hand turns the
					// next Save into an update.
					return(associationId != 0);
			}
		}//end property Loaded
		#endregion

		#region Methods

		/// <summary>
		/// Removes an existing association record.
		/// </summary>
		public virtual void Delete()
		{
			// task holds the step in progress so that a wrapped exception records where the
			// failure happened.
			string task = "";
			SqlAccessor accessor=null;
			ArrayList parameters=null;

			try
			{
				//Reset error
				messageCode = "";
				messageParams.Clear();

				//make sure we have proper props set up
				if(IsValidForDelete())
				{
					//make sure our delete stored proc is available
					if(SP_DELETENAME.Length == 0)
					{
						throw new NotImplementedException("Stored procedure for delete is not defined.");
					}
					accessor = new SqlAccessor(connectionStringKey);

					task = "Preparing to build delete parameters.";
					parameters = new ArrayList();

					BuildDeleteParameters(ref parameters);
					task = string.Format("Removing {0}-{1} relationship.", FIRSTIDFIELD, SECONDIDFIELD);
					accessor.RunSP(SP_DELETENAME, ref parameters);

					messageNumber = Messages.Success;
				}
			}
			catch(VaultException oe)
			{
				// An exception that is already a VaultException is passed to Handle and rethrown.
				// Handle writes no second error row if one was already written.
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				// Any other failure is wrapped. handleError is true, so the constructor writes an
				// error row before the exception leaves this method.
				throw new VaultException(oe, "", task, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}//end Delete


		/// <summary>
		/// Removes an existing association record in the context of a transaction.
		/// </summary>
		public virtual void Delete(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string task = "";
			SqlAccessor accessor=null;
			ArrayList parameters=null;

			try
			{
				//Reset error
				messageCode = "";
				messageParams.Clear();

				//make sure we have proper props set up
				if(IsValidForDelete())
				{
					//make sure our delete stored proc is available
					if(SP_DELETENAME.Length == 0)
					{
						throw new NotImplementedException("Stored procedure for delete is not defined.");
					}
					accessor = new SqlAccessor(connectionStringKey);

					task = "Preparing to build delete parameters.";
					parameters = new ArrayList();

					BuildDeleteParameters(ref parameters);
					task = string.Format("Removing {0}-{1} relationship in a transaction.", FIRSTIDFIELD, SECONDIDFIELD);
					// The caller owns conn and trans. This method never commits or rolls them
					// back, so the caller has to do that when this call throws.
					accessor.RunSP(SP_DELETENAME, ref parameters, ref conn, ref trans);

					messageNumber = Messages.Success;
				}
			}
			catch(VaultException oe)
			{
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}//end Delete
		

		/// <summary>
		/// Set the base properties of the dervied object based on the current reader record.
		/// </summary>
		public virtual void SetValues(SqlDataReader reader)
		{
			string task = "";

			try
			{
				task = "Getting AssociationID from the reader";
				// The three fields are read in a fixed order, and task is updated before each
				// read, so the error record names the column that failed.
				associationId = SqlAccessor.GetIntValue(reader, ASSOCIATIONIDFIELD);

				task = string.Format("Getting {0} from the reader", SECONDIDFIELD);
				secondId = SqlAccessor.GetIntValue(reader, SECONDIDFIELD);
		
				task = string.Format("Getting {0} from the reader", FIRSTIDFIELD);
				firstId = SqlAccessor.GetIntValue(reader, FIRSTIDFIELD);
			}
			catch (VaultException oe)
			{				
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}

		}//end SetValues (refdr)

		/// <summary>
		/// Set the base properties of the dervied object based on the current dataset row.
		/// </summary>
		public virtual void SetValues(DataRowView row)
		{
			string task = "";

			try
			{
				task = "Getting AssociationID from the dataset";
				associationId = SqlAccessor.GetIntValue(row, ASSOCIATIONIDFIELD);

				task = string.Format("Getting {0} from the dataset", SECONDIDFIELD);
				secondId = SqlAccessor.GetIntValue(row, SECONDIDFIELD);
				
				task = string.Format("Getting {0} from the dataset", FIRSTIDFIELD);
				firstId = SqlAccessor.GetIntValue(row, FIRSTIDFIELD);
			}
			catch (VaultException oe)
			{				
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}

		}//end SetValues (drv)


		/// <summary>
		/// Saves an association record, new or existing. 
		/// </summary>
		public virtual void Save()
		{
			string task = "";

			try
			{
				//Reset error
				messageCode = "";
				messageParams.Clear();

				//save existing
				if (Loaded)
				{
					task = string.Format("Saving an existing {0}/{1} association.", FIRSTIDFIELD, SECONDIDFIELD);
					SaveExisting();

				}
				//insert new
				else
				{
					task = string.Format("Saving a new {0}/{1} association.", FIRSTIDFIELD, SECONDIDFIELD);
					SaveNew();
				}
			}
			catch (VaultException oe)
			{				
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//end Save


		/// <summary>
		/// Saves an association record in the context of a transaction, new or existing. 
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string task = "";

			try
			{
				//Reset error
				messageCode = "";
				messageParams.Clear();

				//save existing
				if (Loaded)
				{
					task = string.Format("Saving an existing {0}/{1} association in a transaction.", FIRSTIDFIELD, SECONDIDFIELD);
					SaveExisting(ref conn, ref trans);

				}
				//insert new
				else
				{
					task = string.Format("Saving a new {0}/{1} association in a transaction.", FIRSTIDFIELD, SECONDIDFIELD);
					SaveNew(ref conn, ref trans);
				}
			}
			catch (VaultException oe)
			{				
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//end Save

		
		/// <summary>
		/// Sets up the parameters for the delete stored procedure.
		/// </summary>
		protected virtual void BuildDeleteParameters(ref ArrayList parameters)
		{
			string task = "";

			try
			{
				task = string.Format("Adding {0} parameter", FIRSTIDPARAM);
				// The size argument of 4 matches the byte width of an int, and the same size is
				// used for every integer parameter in this class.
				parameters.Add(new SqlAccessor.Parameter(FIRSTIDPARAM, SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, firstId, 4));
				
				task = string.Format("Adding {0} parameter", SECONDIDPARAM);
				parameters.Add(new SqlAccessor.Parameter(SECONDIDPARAM, SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, secondId, 4));
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//BuildDeleteParameters

		
		/// <summary>
		/// Sets up the parameters for the save existing stored procedure.
		/// </summary>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string task = "";

			try
			{
				task = string.Format("Adding {0} parameter", ASSOCIATIONIDPARAMETER);
				// On update the association key is passed first, ahead of the two link ids.
				parameters.Add(new SqlAccessor.Parameter(ASSOCIATIONIDPARAMETER, SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, associationId, 4));

				task = string.Format("Adding {0} parameter", FIRSTIDPARAM);
				parameters.Add(new SqlAccessor.Parameter(FIRSTIDPARAM, SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, firstId, 4));

				task = string.Format("Adding {0} parameter", SECONDIDPARAM);
				parameters.Add(new SqlAccessor.Parameter(SECONDIDPARAM, SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, secondId, 4));
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//BuildSaveExistingParameters
		

		/// <summary>
		/// Sets up the parameters for the save new stored procedure.
		/// </summary>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string task = "";
			try
			{
				task = string.Format("Adding {0} parameter", FIRSTIDPARAM);
				parameters.Add(new SqlAccessor.Parameter(FIRSTIDPARAM, SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, firstId, 4));

				task = string.Format("Adding {0} parameter", SECONDIDPARAM);
				parameters.Add(new SqlAccessor.Parameter(SECONDIDPARAM, SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, secondId, 4));
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//BuildSaveNewParameters
		

		/// <summary>
		/// Checks to see if there is a valid key assigned to the AssociationId property.
		/// </summary>
		protected virtual bool IsValidAssociationId()
		{
			string task = "";
			try
			{
				if(associationId == 0)
				{
					messageNumber = Messages.InvalidData;
					messageText="Please assign a valid AssociationId property.";
					messageCode="Toolkit.VaultAssociationBase.IsValidAssociationId.AssociationIdNotValid";
					return (false);
				}
				else
				{
					return(true);
				}
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//end IsValidAssociation


		/// <summary>
		/// Checks to see if there is a valid key assigned to the ParentId property.
		/// </summary>
		protected virtual bool IsValidParentId()
		{
			string task = "";

			try
			{
				// Each of these checks writes the message fields and adds a key to messageParams
				// when it fails; Save and Delete clear messageParams before they run.
				if(firstId == 0)
				{
					messageNumber = Messages.InvalidData;
					messageText=string.Format("Please assign a valid {0} property.",FIRSTIDFIELD);
					messageCode="Toolkit.VaultAssociationBase.IsValidParentId.FirstIdFieldNotValid";
					messageParams.Add("#m#FirstIdField#m#",FIRSTIDFIELD);
					return (false);
				}
				else
				{
					return(true);
				}
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}

		}//end IsValidParentId
		

		/// <summary>
		/// Checks to see if there is a valid key assigned to the ChildId property.
		/// </summary>
		protected virtual bool IsValidChildId()
		{
			string task = "";

			try
			{
				if(secondId == 0)
				{
					messageNumber = Messages.InvalidData;
					messageText=string.Format("Please assign a valid {0} property.", SECONDIDFIELD);
					messageCode="Toolkit.VaultAssociationBase.IsValidChildId.SecondIdFieldNotValid";
					messageParams.Add("#m#SecondIdField#m#", SECONDIDFIELD);
					return (false);
				}
				else
				{
					return(true);
				}
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//end IsValidChildId
		

		/// <summary>
		/// Checks to see if the native properties are valid for deleting an association record.
		/// </summary>
		protected virtual bool IsValidForDelete()
		{
			string task = "";

			try
			{
				task = "Checking properties for deletion.";
				// The && stops at the first failure, so only one message is set: the first id in
				// the delete check, and the second id in the save check.
				if(IsValidParentId() && IsValidChildId())
				{
					return(true);
				}
				else
				{
					return(false);
				}
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//end IsValidForDelete
		

		/// <summary>
		/// Checks to see if the native properties are valid for saving an association record,
		/// new or exisiting.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			string task = "";

			try
			{
				task = "Checking properties for save.";
				if(IsValidChildId() && IsValidParentId())
				{
					return(true);
				}
				else
				{
					return(false);
				}
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//end IsValidForSave
		

		/// <summary>
		/// Checks to see if the native properties are valid for saving an existing association record.
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
		{
			string task = "";

			try
			{
				task = "Checking validity for saving an existing record.";
				// IsValidForSave runs first, so a missing link id is reported before a missing
				// association id.
				if(IsValidForSave() && IsValidAssociationId())
				{
					return(true);
				}
				else
				{
					return(false);
				}
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//end IsValidForSaveExisting
		

		/// <summary>
		/// Checks to see if the native properties are valid for saving a new association record.
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
			string task = "";

			try
			{
				task = "Checking validity for saving a new record.";
				if(IsValidForSave())
				{
					return(true);
				}
				else
				{
					return(false);
				}
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
		}//end IsValidForSaveNew

		
		/// <summary>
		/// Saves an existing association record.
		/// </summary>
		protected virtual void SaveExisting()
		{
			string task = "";
			SqlAccessor accessor=null;
			ArrayList parameters=null;

			try
			{
				// Unlike the insert path, the accessor is created before validation even when
				// validation then fails.
				accessor = new SqlAccessor(connectionStringKey);
				//make sure we have proper props set up
				if(IsValidForSaveExisting())
				{
					//make sure our save existing stored proc is available
					if(SP_SAVEEXISTINGNAME.Length == 0)
					{
						throw new NotImplementedException("Stored procedure for save existing is not defined.");
					}

					task = "Preparing to build save existing parameters.";
					parameters = new ArrayList();

					BuildSaveExistingParameters(ref parameters);
					task = string.Format("Updating {0}/{1} association record.", FIRSTIDFIELD, SECONDIDFIELD);
					accessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

					messageNumber = Messages.Success;
				}
			}
			catch(VaultException oe)
			{
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}//end SaveExisting

		
		/// <summary>
		/// Saves an existing association record in the context of a transaction.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string task = "";
			SqlAccessor accessor=null;
			ArrayList parameters=null;

			try
			{
				accessor = new SqlAccessor(connectionStringKey);
				//make sure we have proper props set up
				if(IsValidForSaveExisting())
				{
					//make sure our save existing stored proc is available
					if(SP_SAVEEXISTINGNAME.Length == 0)
					{
						throw new NotImplementedException("Stored procedure for save existing is not defined.");
					}

					task = "Preparing to build save existing parameters.";
					parameters = new ArrayList();

					BuildSaveExistingParameters(ref parameters);
					task = string.Format("Updating {0}/{1} association record.", FIRSTIDFIELD, SECONDIDFIELD);
					accessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

					messageNumber = Messages.Success;
				}
			}
			catch(VaultException oe)
			{
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}//end SaveExisting

		
		/// <summary>
		/// Saves a new association record.
		/// </summary>
		protected virtual void SaveNew()
		{
			string task = "";
			SqlAccessor accessor=null;
			ArrayList parameters=null;

			try
			{
				//we are inserting a new record
				if(IsValidForSaveNew())
				{
					//make sure our proc is available
					if(SP_SAVENEWNAME.Length == 0)
					{
						throw new NotImplementedException("Stored procedure for save new is not defined.");
					}

					task = "Preparing to build save new parameters.";
					accessor = new SqlAccessor(connectionStringKey);
					parameters = new ArrayList();

					
					BuildSaveNewParameters(ref parameters);
					//create the new record and get the identity
					task = string.Format("Creating {0}/{1} association record.", FIRSTIDFIELD, SECONDIDFIELD);
					// The new row's key comes back through the output parameter named by
					// ASSOCIATIONIDPARAMETER, and it is stored so that Loaded becomes true. A
					// later Save on this instance then updates the row.
					associationId = accessor.RunSPReturnNumber(SP_SAVENEWNAME, ASSOCIATIONIDPARAMETER, ref parameters);

					messageNumber = Messages.Success;
					messageText=string.Format("{0}/{1} Association record: {2} was created successfully.", FIRSTIDFIELD, SECONDIDFIELD, associationId);
					messageCode="Toolkit.VaultAssociationBase.SaveNew.AssociationInsertSuccessful";
					// These keys fill the placeholders in the localized success message.
					messageParams.Add("#m#FirstIdField#m#", FIRSTIDFIELD);
					messageParams.Add("#m#SecondIdField#m#",SECONDIDFIELD);
					messageParams.Add("#m#AssociationId#m#",associationId);
				}
			}
			catch(VaultException oe)
			{
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}//end SaveNew

		
		/// <summary>
		/// Saves a new association record in the context of a transaction.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string task = "";
			SqlAccessor accessor=null;
			ArrayList parameters=null;

			try
			{
				//we are inserting a new record
				if(IsValidForSaveNew())
				{
					//make sure our proc is available
					if(SP_SAVENEWNAME.Length == 0)
					{
						throw new NotImplementedException("Stored procedure for save new is not defined.");
					}

					task = "Preparing to build save new parameters.";
					accessor = new SqlAccessor(connectionStringKey);
					parameters = new ArrayList();

					
					BuildSaveNewParameters(ref parameters);
					//create the new record and get the identity
					task = string.Format("Creating {0}/{1} association record in a transaction.", FIRSTIDFIELD, SECONDIDFIELD);
					// Identical to the non-transactional insert, apart from enlisting in the
					// caller's connection and transaction.
					associationId = accessor.RunSPReturnNumber(SP_SAVENEWNAME, ASSOCIATIONIDPARAMETER, ref parameters, ref conn, ref trans);

					messageNumber = Messages.Success;
					messageText=string.Format("{0}/{1} Association record: {2} was created successfully.", FIRSTIDFIELD, SECONDIDFIELD, associationId);
					messageCode="Toolkit.VaultAssociationBase.SaveNew.AssociationInsertSuccessful";
					messageParams.Add("#m#FirstIdField#m#", FIRSTIDFIELD);
					messageParams.Add("#m#SecondIdField#m#",SECONDIDFIELD);
					messageParams.Add("#m#AssociationId#m#",associationId);
				}
			}
			catch(VaultException oe)
			{
				oe.Handle(oe, "");
				throw(oe);
			}
			catch(Exception oe)
			{
				throw new VaultException(oe, "", task, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}//end SaveNew
		
		/// <summary>
		/// Get the message number from the most recent action of this class.
		/// </summary>
		public virtual int MessageNumber
		{
			get
			{
				return this.messageNumber;
			}
		}
	
		/// <summary>
		/// Get the message text from the most recent action of this class.
		/// </summary>
		public virtual string MessageText
		{
			get
			{
				// messageText is never returned here. The text is always looked up from
				// messageCode and messageParams.
				return LocalizationHelper.GetMessage(this.messageCode,this.messageParams);
			}
		}

		/// <summary>
		/// Get the message code from the most recent action of this class.
		/// </summary>
		public virtual string MessageCode
		{
			get
			{
				return this.messageCode;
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
		/// <summary>
		/// These numbers are the values MessageNumber can report. Zero means success.
		/// </summary>
		public class Messages
		{
			public const int Success=0;
			public const int OperationFailed=1000;
			public const int InvalidData=100;
		}
	}//end VaultAssociationBase
}
