using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// A configuration entry keyed by ID and identified by Name. Loaded (ID above zero) decides
	/// whether Save updates or inserts, and every operation reports its outcome through
	/// messageNumber, messageText and messageCode rather than a return value.
	/// </summary>
	public class ProgramInformation : VaultObjectBase, iVaultDataObject, iMessageReporter
	{
		#region -- Constants --
		/// <summary>
		/// These column names must match what the Get stored procedures return, because SetValues
		/// reads each field by name.
		/// </summary>
		private const string PROGRAMINFORMATIONIDFIELD = "ProgramInformationID";
		private const string NAMEFIELD = "Name";
		private const string VALUEFIELD = "Value";
		private const string DESCRIPTIONFIELD = "Descr";
		private const string SCOPEFIELD = "Scope";

		/// <summary>
		/// The same ID parameter name is used for lookup and update, and SaveNew() also uses it to
		/// read back the new ID, so the save procedures must declare it under this exact name.
		/// </summary>
		private const string PROGRAMINFORMATIONIDPARAM = "@ProgramInformationId";
		private const string NAMEPARAM = "@Name";
		private const string VALUEPARAM = "@Value";
		private const string DESCRIPTIONPARAM = "@Description";
		private const string SCOPEPARAM = "@Scope";

		#endregion


		#region <<Stored Procedure Properties>>

		/// <summary>
		/// Name of the Stored Procedure to grab ProgramInformation by ID
		/// </summary>
		public string SP_GETBYIDNAME{
			// The procedure name properties are public, and derived classes see the values
			// returned here, so keep them in step with the database.
			get {return "GetProgramInformationById";}
		}

		/// <summary>
		/// Name of the Stored Procedure to grab ProgramInformation by Name
		/// </summary>
		public string SP_GETBYNAMENAME{
			get {return "GetProgramInformation";}
		}

		/// <summary>
		/// Name of the Stored Procedure to update an existing ProgramInformation record
		/// </summary>
		public string SP_SAVEEXISTINGNAME{
			get {return "SaveExistingProgramInformation";}
		}

		/// <summary>
		/// Name of the Stored Procedure to create a new ProgramInformation record
		/// </summary>
		public string SP_SAVENEWNAME{
			get {return "SaveNewProgramInformation";}
		}

		#endregion



		#region <<Private/Protected Data Members>>
		//Property respective private fields
		/// <summary>Primary Key</summary>
		protected int programInformationId = 0;
		/// <summary>Name</summary>
		protected string name = "";
		/// <summary>Value</summary>
		protected string infoValue = "";
		/// <summary>Description</summary>
		protected string description = "";
		/// <summary>Scope</summary>
		protected string scope = "";
		/// <summary>
		/// Change tracking variable
		/// </summary>
		[Obsolete]
		protected bool changed = false;
		#endregion




		#region <<Public Methods>>

		/// <summary>
		/// Constructor.
		/// </summary>
		public ProgramInformation() : base()
		{
		}

		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name"></param>
		public ProgramInformation(string name) : this()
		{
			this.name = name;
		}



		#region -- Property Procedures --

		/// <summary>
		/// ProgramInformationId property
		/// </summary>
		public int ProgramInformationId
		{
			get { return programInformationId; }

			set
			{
				programInformationId = value;
			}

		}


		/// <summary>
		/// Name property.
		/// </summary>
		/// <value>string</value>
		public string Name
		{
			get { return name; }

			set
			{
				name	= value;
			}

		}


		/// <summary>
		/// Value property.
		/// </summary>
		/// <value>string</value>
		public string Value
		{
			get { return infoValue; }

			set
			{
				infoValue	= value;
			}

		}


		/// <summary>
		/// Description property.
		/// </summary>
		/// <value>string</value>
		public string Description
		{
			get { return description; }

			set
			{
				description	= value;
			}

		}

		/// <summary>
		/// Scope property.
		/// </summary>
		/// <value>string</value>
		public string Scope
		{
			get { return scope; }

			set
			{
				scope	= value;
			}

		}




		/// <summary>
		/// Changed property.
		/// </summary>
        [Obsolete("This property is no longer maintained.", true)]
        public bool Changed
		{
			get { return changed; }
		}


        /// <summary>
        /// Validates that the <see cref="ProgramInformationId"/> property is valid.
        /// </summary>
        protected virtual bool IsValidProgramInformationId()
        {
            // PROC_STEP names the step that was running and is passed into the VaultException if
            // an unexpected error is thrown.
            string PROC_STEP = "";

            try
            {
                PROC_STEP = "Checking programInformationId";
                // Zero is the unset default, so an ID of zero fails here and negative IDs pass.
                // Loaded is stricter and treats anything not above zero as new.
                if (programInformationId.Equals(0))
                {
                    this.messageNumber = Messages.InvalidData;
                    this.messageText = "The ProgramInformationId must be set.";
                    this.messageCode = "Toolkit.ProgramInformation.IsValidProgramInformationId.ProgramInformationIdNotSpecified";
                    return false;
                }


                //If we're here, everything worked fine...
                return true;
            }
            catch (System.Exception e) { throw new VaultException(e, "", PROC_STEP, true, false); }
            finally
            {
            }
        }


		/// <summary>
		/// Loaded property.
		/// </summary>
		/// <remarks>This property is used to determine whether this instance needs to use 
		/// an "update" stored procedure or a "create new" store procedure.</remarks>
		public bool Loaded
		{
			get
			{
                // Any positive ID counts as loaded, so setting ProgramInformationId by hand turns
                // the next Save into an update of that row.
                if (programInformationId>0) return true;
				else return false;
			}
		}

		#endregion

		#region -- Methods --




		/// <summary>
		/// This procedure gets ProgramInformation from the database based on Name or ID
		/// </summary>
		public virtual void Load()
		{
			string		PROC_STEP			= "";
			SqlAccessor ado					= null; 
			ArrayList	spParams			= null; 
			SqlDataReader	reader			= null;
	
			try
			{
				//Allow messages to be reset for the load
				this.messageCode = "";
				// Only messageCode and messageParams are cleared here. messageNumber and
				// messageText keep their old values until a later branch overwrites them.
				this.messageParams.Clear();
									

				PROC_STEP = "Creating instances of objects";
				ado = new SqlAccessor(this.ConnectionStringKey); 
				spParams = new ArrayList(); 


				// Is there a valid programInformation name specified?
				if (IsValidName())
				{
					//This means that we are dealing with an existing program information
					//set up stored procedure parameters
					PROC_STEP = "Adding parameters";
					spParams.Add( new SqlAccessor.Parameter(NAMEPARAM, SqlAccessor.DataTypes.TYPE_VARCHAR, SqlAccessor.ParamDirections.Input, name, 50) ); 
					//get our data
					PROC_STEP = "Retrieving data";
					reader = ado.RunSPReturnDataReader(SP_GETBYNAMENAME, ref spParams); 
				}
				else if (IsValidProgramInformationId())
				{
					//This means that we are dealing with an existing program information
					//set up stored procedure parameters
					PROC_STEP = "Adding parameters";
					// The ID goes out as a bigint of size 8 even though the field is an int, so
					// the lookup procedure must accept this type.
					spParams.Add( new SqlAccessor.Parameter(PROGRAMINFORMATIONIDPARAM, SqlAccessor.DataTypes.TYPE_BIGINT, SqlAccessor.ParamDirections.Input, programInformationId, 8) ); 
					//get our data
					PROC_STEP = "Retrieving data";
					reader = ado.RunSPReturnDataReader(SP_GETBYIDNAME, ref spParams); 
				}
				else
				{
					//Both the name and ID are missing, therefore the program information can not be loaded.
					//set message
					this.messageNumber	= Messages.InvalidData; 
					this.messageText	= "A valid ProgramInformation Name or ID needs to be specified."; 
					this.messageCode	= "Toolkit.ProgramInformation.Load.ProgramInformationIDNameNotSpecified";
					return;
				}


				// Only the first row is read. If the lookup returns more than one match, the extra
				// rows are ignored.
				if (reader.Read())
				{
					//successful retrieval;
					//Pull data from dataset and put into properties
					SetValues(reader);

					//Set message
					this.messageNumber	= Messages.Success; 
					this.messageText	= "Program Information loaded successfully."; 
					this.messageCode	= "Toolkit.ProgramInformation.Load.ProgramInformationLoadSuccessful";
				}
				else
				{
					//this means that the program information does not exist in this database.
					this.messageNumber	= Messages.OperationFailed; 
					this.messageText	= "No records found"; 
					this.messageCode	= "Toolkit.ProgramInformation.Load.ProgramInformationNotFound";
				}
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
				// This is the only clean-up that releases anything. The reader must be closed here
				// on every path, including exceptions, or its connection stays in use.
				ado = null;
				spParams = null;

				if (reader != null)
				{
					//Close out the reader!  Very Important!
					reader.Close();
					reader =null;
				}
			}
		}



		/// <summary>
		/// This function gets ProgramInformation by name
		/// </summary>
		/// <param name="name"></param>
		public virtual void Load(string name)
		{
			string PROC_STEP = "";

			try
			{
				//Allow messages to be reset for the load
				this.messageCode = "";
				this.messageParams.Clear();
									

				PROC_STEP = "Loading Program Information By Name: " + name;
				// Setting the name alone does not clear an old ID. Because the name has priority
				// in Load(), a valid name still wins over it.
				this.name = name;
				Load();
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
		}


		/// <summary>
		/// This function gets ProgramInformation by program information id 
		/// </summary>
		/// <param name="programInformationId"></param>
		public virtual void Load(int programInformationId)
		{
			string PROC_STEP = "";

			try
			{
				//Allow messages to be reset for the load
				this.messageCode = "";
				this.messageParams.Clear();
									

				PROC_STEP = "Loading Program Information By ID: " + programInformationId;
				// The old name is cleared, because Load() searches by a valid name before the ID.
				this.name = "";
				this.programInformationId = programInformationId;
				Load();
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
		}



		/// <summary>
		/// This procedure sets the property values from the appropriate dataset table and row.
		///  </summary>
		/// <param name="row"></param>
		public virtual void SetValues(System.Data.DataRowView row)
		{
			string PROC_STEP = "";

			try
			{
				//Allow messages to be reset for the load
				this.messageCode = "";
				this.messageParams.Clear();
									

				//Grab the data from the dataset
				PROC_STEP = "Getting ID from dataset";
				// Every field is overwritten, including the ID, so after this call Loaded reflects
				// the row and not the earlier state.
				programInformationId = SqlAccessor.GetIntValue(row, PROGRAMINFORMATIONIDFIELD);

				PROC_STEP = "Getting Name from the dataset";
				name  = SqlAccessor.GetStringValue(row, NAMEFIELD);

				PROC_STEP = "Getting Value from the dataset";
				infoValue = SqlAccessor.GetStringValue(row, VALUEFIELD);

				PROC_STEP = "Getting Description from the dataset";
				description  = SqlAccessor.GetStringValue(row, DESCRIPTIONFIELD);

				PROC_STEP = "Getting Scope from the dataset";
				scope  = SqlAccessor.GetStringValue(row, SCOPEFIELD);

			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
		}



		/// <summary>
		/// This procedures sets this instance's property values based on the un-altered data in the reader passed in
		///  </summary>
		/// <param name="reader"></param>
		public virtual void SetValues(System.Data.SqlClient.SqlDataReader reader)
		{
			string PROC_STEP = "";

			try
			{
				//Allow messages to be reset for the load
				this.messageCode = "";
				this.messageParams.Clear();
									

				//Grab the data from the data reader
				PROC_STEP = "Getting ID from reader";
				programInformationId = SqlAccessor.GetIntValue(reader, PROGRAMINFORMATIONIDFIELD);

				PROC_STEP = "Getting Name from the reader";
                name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

                PROC_STEP = "Getting Value from the reader";
				infoValue = SqlAccessor.GetStringValue(reader, VALUEFIELD);

				PROC_STEP = "Getting Description from the reader";
				description = SqlAccessor.GetStringValue(reader, DESCRIPTIONFIELD);

				PROC_STEP = "Getting Scope from the reader";
				scope = SqlAccessor.GetStringValue(reader, SCOPEFIELD);

			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
                throw new VaultException(e, "", PROC_STEP, true, false);
			}
		}

		#region -- Saving --

		/// <summary>
		/// This procedure saves the program information currently in memory to the database.
		/// </summary>
		/// <remarks>This procedure sets the message number, messages and code in the VaultObjectBase class.</remarks>
		public virtual void Save()
		{
			string PROC_STEP = "";

			try
			{
				//Reset our message stuff
				this.messageCode = "";
				this.messageParams.Clear();

				//Is this a new record or an existing one?
				if (Loaded)
				{
					//Save existing ProgramInformation
					PROC_STEP = "Saving existing ProgramInformation: " + name;
					// If validation fails, no exception is thrown. The call just returns, and
					// callers must check messageNumber to see whether anything was written.
					SaveExisting();
				}
				else
				{
					//Save new ProgramInformation
					PROC_STEP = "Saving new ProgramInformation record";
					SaveNew();
				}
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
		}


		/// <summary>
		/// This procedure saves the program information currently in memory to the database.
		/// </summary>
		/// <remarks>This procedure sets the message number, messages and code in the VaultObjectBase class.</remarks>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string PROC_STEP = "";

			try
			{
				//Reset our message stuff
				this.messageCode = "";
				this.messageParams.Clear();

				//Is this a new record or an existing one?
				if (Loaded)
				{
					//Save existing ProgramInformation
					PROC_STEP = "Saving existing ProgramInformation: " + name;
					// The caller owns the connection and transaction. Nothing in this path
					// commits, rolls back or closes them.
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					//Save new ProgramInformation
					PROC_STEP = "Saving new ProgramInformation record";
					SaveNew(ref conn, ref trans);
				}
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
		}


		/// <summary>
		/// This function saves an existing program information record
		/// </summary>
		protected virtual void SaveExisting()
		{
			string PROC_STEP		= "";
			SqlAccessor ado			= null; 
			ArrayList spParams		= null;

			try
			{
				//Validate our data
				if (IsValidForSaveExisting())
				{
					PROC_STEP = "Creating instances of objects";
					ado = new SqlAccessor(this.ConnectionStringKey); 
					spParams = new ArrayList(); 

					//Build our parameters
					BuildSaveExistingParameters(ref spParams);
		
					//execute our sp
					PROC_STEP = "Updating ProgramInformation record: " + name;
					// The message is set to success only after RunSP returns without throwing. Any
					// exception skips it and carries PROC_STEP instead.
					ado.RunSP(SP_SAVEEXISTINGNAME, ref spParams); 

					//Set messages
					this.messageNumber = Messages.Success; 
					this.messageText = "Program Information Record: " + name + " was updated successfully."; 
					this.messageCode = "Toolkit.ProgramInformation.SaveExisting.ProgramInformationUpdateSuccessful";
					// The "#m#...#m#" key is a placeholder token that lets the message text be
					// localised with the name substituted in.
					this.messageParams.Add("#m#ProgramInformationName#m#", name);
				}
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
				ado = null;
				spParams = null;
			}
		}


		/// <summary>
		/// This function saves an existing program information record within the given connection and transaction
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string PROC_STEP		= "";
			SqlAccessor ado			= null; 
			ArrayList spParams		= null;

			try
			{
				//Validate our data
				if (IsValidForSaveExisting())
				{
					PROC_STEP = "Creating instances of objects";
					ado = new SqlAccessor(this.ConnectionStringKey); 
					spParams = new ArrayList(); 

					//Build our parameters
					BuildSaveExistingParameters(ref spParams);
		
					//execute our sp
					PROC_STEP = "Updating ProgramInformation record: " + name;
					// The update is enlisted in the caller's transaction, so it is not durable
					// until the caller commits.
					ado.RunSP(SP_SAVEEXISTINGNAME, ref spParams, ref conn, ref trans); 

					//Set messages
					this.messageNumber = Messages.Success; 
					this.messageText = "Program Information Record: " + name + " was updated successfully."; 
					this.messageCode = "Toolkit.ProgramInformation.SaveExisting.ProgramInformationUpdateSuccessful";
					this.messageParams.Add("#m#ProgramInformationName#m#", name);
				}
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
				ado = null;
				spParams = null;
			}
		}


		/// <summary>
		/// This function saves a new program information record
		/// </summary>
		protected virtual void SaveNew()
		{
			string PROC_STEP = "";
			SqlAccessor ado = null; 
			ArrayList spParams = null;

			try
			{
				//Validate our data
				if (IsValidForSaveNew())
				{
					PROC_STEP = "Creating instances of objects";
					ado = new SqlAccessor(this.ConnectionStringKey); 
					spParams = new ArrayList(); 

					//Add our parameters
					BuildSaveNewParameters(ref spParams);
		
					//execute SP
					PROC_STEP = "Creating ProgramInformation record: " + name;
					// The new key is read from the output parameter, which makes Loaded true, so
					// the next Save() on this instance becomes an update.
					programInformationId = ado.RunSPReturnNumber(SP_SAVENEWNAME, PROGRAMINFORMATIONIDPARAM, ref spParams); 

					//Set our successful message
					this.messageNumber = Messages.Success; 
					this.messageText = "Program Information Record: " + name + " was created successfully."; 
					this.messageCode = "Toolkit.ProgramInformation.SaveNew.ProgramInformationInsertSuccessful";
					this.messageParams.Add("#m#ProgramInformationName#m#", name);
				}
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
				ado = null;
				spParams = null;
			}
		}


		/// <summary>
		/// This function saves a new program information record within the given connection and transaction
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string PROC_STEP = "";
			SqlAccessor ado = null; 
			ArrayList spParams = null; 

			try
			{
				//Validate our data
				if (IsValidForSaveNew())
				{
					PROC_STEP = "Creating instances of objects";
					ado = new SqlAccessor(this.ConnectionStringKey); 
                    spParams = new ArrayList(); 

					//Add our parameters
					BuildSaveNewParameters(ref spParams);
		
					//execute SP
					PROC_STEP = "Creating ProgramInformation record: " + name;
					// As in the overload without a transaction, the new key is read back so the
					// next Save() on this instance becomes an update.
					programInformationId = ado.RunSPReturnNumber(SP_SAVENEWNAME, PROGRAMINFORMATIONIDPARAM, ref spParams, ref conn, ref trans); 

					//Set our successful message
					this.messageNumber = Messages.Success; 
					this.messageText = "Program Information Record: " + name + " was created successfully."; 
					this.messageCode = "Toolkit.ProgramInformation.SaveNew.ProgramInformationInsertSuccessful";
					this.messageParams.Add("#m#ProgramInformationName#m#", name);
				}
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
				ado = null;
				spParams = null;
			}
		}

		#endregion


		#region -- Building Parameters --

		/// <summary>
		/// This procedure loads the appropriate stored procedure parameters with data from this instance.
		/// </summary>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			try
			{
				// The ID is declared here as varchar with size 8, while Load sends it as bigint.
				// The save procedure receives it in this form.
				parameters.Add( new SqlAccessor.Parameter(PROGRAMINFORMATIONIDPARAM, SqlAccessor.DataTypes.TYPE_VARCHAR, SqlAccessor.ParamDirections.Input, programInformationId, 8) ); 
				// The ID is added before the shared parameters, so the update procedure gets one
				// more parameter than the insert.
				BuildSaveParameters(ref parameters);
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", "", true, false);
			}
		}


		/// <summary>
		/// This procedure loads the appropriate stored procedure parameters with data from this instance.
		/// </summary>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			try
			{
				BuildSaveParameters(ref parameters);
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", "", true, false);
			}
		}


		/// <summary>
		/// This procedure is used to build the saving parameters in both new and existing save functions.
		/// </summary>
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			try
			{
				parameters.Add( new SqlAccessor.Parameter(NAMEPARAM, SqlAccessor.DataTypes.TYPE_VARCHAR, SqlAccessor.ParamDirections.Input, name, 50) ); 
				parameters.Add( new SqlAccessor.Parameter(VALUEPARAM, SqlAccessor.DataTypes.TYPE_VARCHAR, SqlAccessor.ParamDirections.Input, infoValue, 255) ); 
				// An empty description is stored as database NULL rather than an empty string.
				// Name, Value and Scope are always sent as strings.
				if (description.Length == 0) 
				{
					// The sizes 50, 255 and 2000 match the length checks in the IsValid methods,
					// so change them together.
					parameters.Add( new SqlAccessor.Parameter(DESCRIPTIONPARAM, SqlAccessor.DataTypes.TYPE_VARCHAR, SqlAccessor.ParamDirections.Input, DBNull.Value, 2000) ); 
				}
				else
				{
					parameters.Add( new SqlAccessor.Parameter(DESCRIPTIONPARAM, SqlAccessor.DataTypes.TYPE_VARCHAR, SqlAccessor.ParamDirections.Input, description, 2000) ); 
				}
				parameters.Add( new SqlAccessor.Parameter(SCOPEPARAM, SqlAccessor.DataTypes.TYPE_VARCHAR, SqlAccessor.ParamDirections.Input, scope, 50) ); 
			}
			catch (VaultException e) 
			{
				e.Handle(e);
				throw e;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", "", true, false);
			}
		}

		#endregion

		#endregion

		#endregion


		#region << Validation Methods >>
	
		/// <summary>
		/// This method is used to ensure that everything is valid before attempting to save a record.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			string PROC_STEP = "";

			try
			{
				// The fields are checked in a fixed order and the first failure stops the check,
				// so only one message is reported at a time.
				PROC_STEP = "Validating Name.";
				if (!IsValidName())
				{
					return false;
				}

				PROC_STEP = "Validating Value.";
				if (!IsValidValue())
				{
					return false;
				}

				PROC_STEP = "Validating Scope.";
				if (!IsValidScope())
				{
					return false;
				}

				PROC_STEP = "Validating Description.";
				if (!IsValidDescription())
				{
					return false;
				}

				//If it gets this far, we're gold.
				return true;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
		}



		/// <summary>
		/// This method is used to ensure that the name has been specified and is valid
		/// </summary>
		protected virtual bool IsValidName()
		{
			string PROC_STEP = "";

			try
			{
				PROC_STEP = "Validating Name";
				// Validation also normalises the field: null becomes an empty string and the value
				// is trimmed, so the trimmed form is what gets saved.
				if (name == null){name = "";}
				name = name.Trim();

				//check to see if they set the name
				if (name.Length == 0)
				{
					this.messageNumber = Messages.InvalidData;
					this.messageText = "Name must have a value.";
					this.messageCode = "Toolkit.ProgramInformation.IsValidName.NameNotSpecified";
					return false;
				}


				//Check to see if name exceeds the maximum length
				if (!SqlAccessor.IsValidVarChar(name, 50))
				{
					this.messageNumber = Messages.InvalidData;
					this.messageText = "Name is too long.";
					this.messageCode = "Toolkit.ProgramInformation.IsValidName.NameTooLong";
					return false;
				}



				//If we're here, everything worked fine...
				return true;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
			}
		}



		/// <summary>
		/// This method is used to ensure that the value has been specified and is valid
		/// </summary>
		protected virtual bool IsValidValue()
		{
			string PROC_STEP = "";

			try
			{
				PROC_STEP = "Validating Value";
				// Value is required. A value made only of whitespace trims to empty and is
				// rejected.
				if (infoValue == null){infoValue = "";}
				infoValue = infoValue.Trim();

				//check to see if they set the value
				if (infoValue.Length == 0)
				{
					this.messageNumber = Messages.InvalidData;
					this.messageText = "Please populate the Value Property.";
					this.messageCode = "Toolkit.ProgramInformation.IsValidValue.ValueNotSpecified";
					return false;
				}


				//Check to see if value exceeds the maximum length
				if (!SqlAccessor.IsValidVarChar(infoValue, 255))
				{
					this.messageNumber = Messages.InvalidData;
					this.messageText = "Value is too long.";
					this.messageCode = "Toolkit.ProgramInformation.IsValidValue.ValueTooLong";
					return false;
				}



				//If we're here, everything worked fine...
				return true;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
			}
		}



		/// <summary>
		/// This method is used to ensure that the scope has been specified and is valid
		/// </summary>
		protected virtual bool IsValidScope()
		{
			string PROC_STEP = "";

			try
			{
				PROC_STEP = "Validating Scope";
				if (scope == null){scope = "";}
				scope = scope.Trim();

				//check to see if they set the scope
				if (scope.Length == 0)
				{
					this.messageNumber = Messages.InvalidData;
					this.messageText = "Please populate the Scope Property.";
					this.messageCode = "Toolkit.ProgramInformation.IsValidScope.ScopeNotSpecified";
					return false;
				}


				//Check to see if scope exceeds the maximum length
				if (!SqlAccessor.IsValidVarChar(scope, 50))
				{
					this.messageNumber = Messages.InvalidData;
					this.messageText = "Scope is too long.";
					this.messageCode = "Toolkit.ProgramInformation.IsValidScope.ScopeTooLong";
					return false;
				}



				//If we're here, everything worked fine...
				return true;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
			}
		}



		/// <summary>
		/// This method is used to ensure that the description is valid
		/// </summary>
		protected virtual bool IsValidDescription()
		{
			string PROC_STEP = "";

			try
			{
				PROC_STEP = "Validating Description";
				if (description == null){description = "";}
				// Description may be empty, and BuildSaveParameters turns empty into NULL. Only
				// its length is checked.
				description = description.Trim();


				//Check to see if description exceeds the maximum length
				if (!SqlAccessor.IsValidVarChar(description, 2000))
				{
					this.messageNumber = Messages.InvalidData;
					this.messageText = "Description is too long.";
					this.messageCode = "Toolkit.ProgramInformation.IsValidDescription.DescriptionTooLong";
					return false;
				}



				//If we're here, everything worked fine...
				return true;
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
			finally
			{
			}
		}
		
	
		/// <summary>
		/// This method is used to ensure that the object is valid before attempting to create a new record
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
			string PROC_STEP = "";

			try
			{
				PROC_STEP = "Validating data for SaveNew";

				return IsValidForSave();
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
		}
		
	
		/// <summary>
		/// This method is used to ensure that the object is valid before attempting to save an existing record
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
		{
			string PROC_STEP = "";

			try
			{
				PROC_STEP = "Validating data for SaveExisting";

				//Is the program information loaded?
				if (!IsValidProgramInformationId()) return false;

				return IsValidForSave();
			}
			catch (System.Exception e) 
			{
				//Exceptions thrown from other objects will be caught and re-thrown as a VaultException
				throw new VaultException(e, "", PROC_STEP, true, false);
			}
		}
		#endregion
	}
}
