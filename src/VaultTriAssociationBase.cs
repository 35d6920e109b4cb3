/*
 * Provides the shared persistence logic for a record that links three integer ids. Subclasses
 * supply the column names, parameter names and stored procedure names through abstract properties.
 * SetValues fills the ids from a reader or a row. Save chooses SaveNew or SaveExisting by whether
 * associationId is nonzero, and Delete removes by the three ids; each also has an overload that
 * runs on a caller's connection and transaction. Before any database call, validators check that
 * the needed ids are nonzero; on failure they record a message number, code and parameters, and
 * the operation returns without throwing, so callers must read MessageNumber or MessageCode
 * afterwards.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
    /// <summary>
    /// Implements iMessageReporter so the outcome of the last Save or Delete can be read back after
    /// the call returns. This matters because a rejected id leaves the method without an exception.
    /// </summary>
    public abstract class VaultTriAssociationBase : iMessageReporter  
    {
        #region Messages class
        /// <summary>
        /// Numbers written to messageNumber: Success after a database call completes and
        /// InvalidData when a validator rejects an id.
        /// </summary>
        public class Messages
        {
            public const int Success = 0;
            public const int OperationFailed = 1000;
            public const int InvalidData = 100;
        }
        #endregion Messages class

        #region Variables
        /// <summary>
        /// The three linked ids. Zero means unassigned, and the validators reject it. In this class
        /// they are set only by SetValues, but they are protected, so subclasses may also assign
        /// them.
        /// </summary>
        protected int firstId = 0;
        protected int secondId = 0;
        protected int thirdId = 0;
        /// <summary>
        /// Key of the stored association row. Zero means not yet saved, which drives Loaded and
        /// therefore the branch Save takes. SaveNew overwrites it with the number its database call
        /// returns.
        /// </summary>
        protected int associationId = 0;

        protected bool selected = true;
        /// <summary>
        /// Handed to every SqlAccessor this class constructs, including those used by the
        /// transaction overloads.
        /// </summary>
        protected string connectionStringKey = "";

        /// <summary>
        /// Outcome state read through the iMessageReporter members. Delete and Save reset
        /// messageCode and messageParams at the start. messageNumber is only set later in the call,
        /// either to Success or by a failing validator.
        /// </summary>
        protected int messageNumber = 0;
        protected string messageText = "";
        protected string messageCode = "";
        protected VaultHashtable messageParams;

        #endregion Variables

        #region Constructor
        public VaultTriAssociationBase()
        {
            // messageParams must exist before any Delete or Save, because those methods clear it
            // first and the validators add to it.
            messageParams = new VaultHashtable();
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// ConnectionStringKey - specifies the key for the connection string. 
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
        /// <summary>
        /// AssociationId - The unique identifier of the relationship  
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public virtual int AssociationId
        {
            get
            {
                return associationId;
            }
            set
            {
                associationId = value;
            }
        }
        /// <summary>
        /// Selected - describes if the assocition is selected or not.  
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public virtual bool Selected
        {
            // Only stores the flag. None of the save, delete or load logic in this class reads it.
            get
            {
                return selected;
            }
            set
            {
                selected = value;
            }
        }
        /// <summary>
        /// Loaded - property which determines if the object has been loaded or not.
        /// </summary>
        public virtual bool Loaded
        {
            get
            {
                // Any nonzero associationId counts as loaded. Setting AssociationId by hand, a
                // SetValues call or a successful SaveNew therefore makes the next Save update
                // rather than insert.
                return (associationId != 0);
                
            }
        }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Deletes by the three ids, not by associationId, so it also works on an object that was
        /// never saved or loaded. If a validator fails, nothing is sent and no exception is raised;
        /// MessageNumber is then InvalidData and MessageCode names the rejected id.
        /// </summary>
        public virtual void Delete()
        {
            string methodStep = "";
            SqlAccessor accessor = null;
            ArrayList parameters = null;

            try
            {
                //Reset error
                messageCode = "";
                // Clearing first keeps parameters gathered by an earlier call out of the message
                // built for this one.
                messageParams.Clear();

                if (IsValidForDelete())
                {
                    // An empty name raises NotImplementedException, which the general catch below
                    // wraps in a VaultException along with the current methodStep. A null name
                    // would fail on Length and be wrapped the same way.
                    if (SP_DELETENAME.Length == 0)
                    {
                        throw new NotImplementedException("Stored procedure for delete is not defined.");
                    }

                    accessor = new SqlAccessor(connectionStringKey);

                    methodStep = "Preparing to build delete parameters.";
                    parameters = new ArrayList();
                    // The builder only adds to the list it is given, so the list has to be created
                    // just before this call.
                    BuildDeleteParameters(ref parameters);

                    // methodStep is updated before each step that can fail, so a wrapped exception
                    // reports which step was running.
                    methodStep = String.Format("Removing {0}-{1}-{2} relationship.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    accessor.RunSP(SP_DELETENAME, ref parameters);

                    //Set messsage number
                    messageNumber = Messages.Success;
                }
            }
            catch (VaultException ex)
            {
                // A VaultException raised deeper already carries its own context, so it is handled
                // and rethrown rather than wrapped a second time.
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other exception, including the NotImplementedException above or an error
                // raised by the accessor, is wrapped together with the step that was running.
                throw new VaultException(ex, "", methodStep, true, false);
            }
            finally
            {
                parameters = null;
                accessor = null;
            }
        }
        /// <summary>
        /// Same steps as Delete, but the procedure runs on the caller's connection and transaction.
        /// No commit or rollback happens in this class.
        /// </summary>
        public virtual void Delete(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string methodStep = "";
            SqlAccessor accessor = null;
            ArrayList parameters = null;

            try
            {
                //Reset error
                messageCode = "";
                messageParams.Clear();

                if (IsValidForDelete())
                {
                    if (SP_DELETENAME.Length == 0)
                    {
                        throw new NotImplementedException("Stored procedure for delete is not defined.");
                    }

                    accessor = new SqlAccessor(connectionStringKey);

                    methodStep = "Preparing to build delete parameters.";
                    parameters = new ArrayList();
                    BuildDeleteParameters(ref parameters);

                    methodStep = String.Format("Removing {0}-{1}-{2} relationship in a transaction.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    accessor.RunSP(SP_DELETENAME, ref parameters, ref conn, ref trans);

                    //Set messsage number
                    messageNumber = Messages.Success;
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
            finally
            {
                parameters = null;
                accessor = null;
            }
        }
        /// <summary>
        /// Copies the association id and the three ids from the reader, using the column names the
        /// subclass supplies. methodStep names the column being read, so a failure points to it. A
        /// nonzero association column makes Loaded true afterwards.
        /// </summary>
        public virtual void SetValues(SqlDataReader reader)
        {
            string methodStep = "";

            try
            {
                //Get AssociationId
                methodStep = "Getting AssociationID from the reader";
                associationId = SqlAccessor.GetIntValue(reader, ASSOCIATIONIDFIELD);

                //Get secondId
                methodStep = String.Format("Getting {0} from the reader", SECONDIDFIELD);
                secondId = SqlAccessor.GetIntValue(reader, SECONDIDFIELD);

                //Get firstId
                methodStep = String.Format("Getting {0} from the reader", FIRSTIDFIELD);
                firstId = SqlAccessor.GetIntValue(reader, FIRSTIDFIELD);

                //Get thirdId
                methodStep = String.Format("Getting {0} from the reader", THIRDIDFIELD);
                thirdId = SqlAccessor.GetIntValue(reader, THIRDIDFIELD);
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }

        }
        /// <summary>
        /// Same as the reader overload, but reads from a DataRowView taken from a DataSet.
        /// </summary>
        public virtual void SetValues(DataRowView row)
        {
            string methodStep = "";

            try
            {
                //Get AssociationId
                methodStep = "Getting AssociationID from the dataset";
                associationId = SqlAccessor.GetIntValue(row, ASSOCIATIONIDFIELD);

                //Get secondId
                methodStep = String.Format("Getting {0} from the dataset", SECONDIDFIELD);
                secondId = SqlAccessor.GetIntValue(row, SECONDIDFIELD);

                //Get firstId
                methodStep = String.Format("Getting {0} from the dataset", FIRSTIDFIELD);
                firstId = SqlAccessor.GetIntValue(row, FIRSTIDFIELD);

                //Get thirdId
                methodStep = String.Format("Getting {0} from the dataset", THIRDIDFIELD);
                thirdId = SqlAccessor.GetIntValue(row, THIRDIDFIELD);
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }
        /// <summary>
        /// Chooses between update and insert using Loaded. Worked case: with associationId 0 it
        /// calls SaveNew, and if the procedure returns 57, associationId becomes 57 and the next
        /// Save goes to SaveExisting.
        /// </summary>
        public virtual void Save()
        {
            string methodStep = "";

            try
            {
                //Reset error
                messageCode = "";
                messageParams.Clear();

                // Loaded is read once here; SaveNew may change associationId, but the branch has
                // already been chosen.
                if (Loaded)
                {
                    methodStep = String.Format("Saving an existing {0}/{1}/{2} association.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    SaveExisting();
                }
                else
                {
                    methodStep = String.Format("Saving a new {0}/{1}/{2} association.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    SaveNew();
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }
        /// <summary>
        /// Transaction form of Save. It makes the same choice and routes to the SaveExisting and
        /// SaveNew overloads that take the caller's connection and transaction.
        /// </summary>
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string methodStep = "";

            try
            {
                //Reset error
                messageCode = "";
                messageParams.Clear();

                if (Loaded)
                {
                    methodStep = String.Format("Saving an existing {0}/{1}/{2} association in a transaction.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    SaveExisting(ref conn, ref trans);
                }
                else
                {
                    methodStep = String.Format("Saving a new {0}/{1}/{2} association in a transaction.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    SaveNew(ref conn, ref trans);
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Delete sends only the three ids. Each is an Int input of size 4, the byte width of an
        /// SQL int, named by the subclass's parameter names.
        /// </summary>
        protected virtual void BuildDeleteParameters(ref ArrayList parameters)
        {
            string methodStep = "";

            try
            {
                //Add first parameter
                methodStep = String.Format("Adding {0} parameter", FIRSTIDPARAM);
                parameters.Add(new SqlAccessor.Parameter(FIRSTIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, firstId, 4));

                //Add second parameter
                methodStep = String.Format("Adding {0} parameter", SECONDIDPARAM);
                parameters.Add(new SqlAccessor.Parameter(SECONDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, secondId, 4));

                //Add third parameter
                methodStep = String.Format("Adding {0} parameter", THIRDIDPARAM);
                parameters.Add(new SqlAccessor.Parameter(THIRDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, thirdId, 4));
            }
            catch (Exception ex)
            {
                // Unlike the public methods, this catch also wraps a VaultException instead of
                // handling and rethrowing it.
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }
        /// <summary>
        /// The update list puts associationId ahead of the three ids; the insert and delete lists
        /// leave it out.
        /// </summary>
        protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
        {
            string methodStep = "";

            try
            {
                //Add associationId Field to the parameters
                methodStep = String.Format("Adding {0} parameter", ASSOCIATIONIDPARAMETER);
                parameters.Add(new SqlAccessor.Parameter(ASSOCIATIONIDPARAMETER, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, associationId, 4));

                //Add first parameter
                methodStep = String.Format("Adding {0} parameter", FIRSTIDPARAM);
                parameters.Add(new SqlAccessor.Parameter(FIRSTIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, firstId, 4));

                //Add second parameter
                methodStep = String.Format("Adding {0} parameter", SECONDIDPARAM);
                parameters.Add(new SqlAccessor.Parameter(SECONDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, secondId, 4));

                //Add third parameter
                methodStep = String.Format("Adding {0} parameter", THIRDIDPARAM);
                parameters.Add(new SqlAccessor.Parameter(THIRDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, thirdId, 4));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }
        /// <summary>
        /// The insert list holds the three ids only. The new association id comes back as the
        /// return value of RunSPReturnNumber in SaveNew.
        /// </summary>
        protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
        {
            string methodStep = "";

            try
            {
                //Add first parameter
                methodStep = String.Format("Adding {0} parameter", FIRSTIDPARAM);
                parameters.Add(new SqlAccessor.Parameter(FIRSTIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, firstId, 4));

                //Add second parameter
                methodStep = String.Format("Adding {0} parameter", SECONDIDPARAM);
                parameters.Add(new SqlAccessor.Parameter(SECONDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, secondId, 4));

                //Add third parameter
                methodStep = String.Format("Adding {0} parameter", THIRDIDPARAM);
                parameters.Add(new SqlAccessor.Parameter(THIRDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, thirdId, 4));

            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }

                                                             
        /// <summary>
        /// Subclasses supply the column names used by SetValues and in messages, the procedure
        /// parameter names, and the three procedure names. An empty procedure name makes the
        /// matching operation throw NotImplementedException.
        /// </summary>
        protected abstract string FIRSTIDFIELD { get;  }
        protected abstract string SECONDIDFIELD { get;  }
        protected abstract string THIRDIDFIELD { get;  }
        protected abstract string ASSOCIATIONIDFIELD { get;  }
        protected abstract string FIRSTIDPARAM { get;  }
        protected abstract string SECONDIDPARAM { get;  }
        protected abstract string THIRDIDPARAM { get;  }
        protected abstract string ASSOCIATIONIDPARAMETER { get;  }
        protected abstract string SP_SAVEEXISTINGNAME { get;  }
        protected abstract string SP_SAVENEWNAME { get;  }
        protected abstract string SP_DELETENAME { get;  }

        /// <summary>
        /// All the validators share one pattern: only zero is rejected, so any other value,
        /// negatives included, passes. On rejection they set InvalidData and a message code and
        /// return false. This one, unlike the three id validators, adds no message parameter.
        /// </summary>
        protected virtual bool IsValidAssociationId()
        {
            string methodStep = "";

            try
            {
                if (associationId == 0)
                {
                    messageNumber = Messages.InvalidData;
                    messageText = "Please assign a valid AssociationId property.";
                    //Set error Code
                    messageCode = "Toolkit.VaultTriAssociationBase.IsValidAssociationId.AssociationIdNotValid";
                    return false;
                }
                else
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }

        protected virtual bool IsValidFirstId()
        {
            string methodStep = "";

            try
            {
                if (firstId == 0)
                {
                    messageNumber = Messages.InvalidData;
                    // The text and the message parameter both use the subclass's column name, so
                    // the localized message can name the actual field.
                    messageText = String.Format("Please assign a valid {0} property.", FIRSTIDFIELD);

                    //Set error Code
                    messageCode = "Toolkit.VaultTriAssociationBase.IsValidFirstId.FirstIdFieldNotValid";

                    //Set Params
                    messageParams.Add("#m#FirstIdField#m#", FIRSTIDFIELD);

                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }

        protected virtual bool IsValidSecondId()
        {
            string methodStep = "";

            try
            {
                if (secondId == 0)
                {
                    messageNumber = Messages.InvalidData;
                    messageText = String.Format("Please assign a valid {0} property.", SECONDIDFIELD);

                    //Set error Code
                    messageCode = "Toolkit.VaultTriAssociationBase.IsValidSecondId.SecondIdFieldNotValid";

                    //Set Params
                    messageParams.Add("#m#SecondIdField#m#", SECONDIDFIELD);

                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }

        protected virtual bool IsValidThirdId()
        {
            string methodStep = "";

            try
            {
                if (thirdId == 0)
                {
                    messageNumber = Messages.InvalidData;
                    messageText = String.Format("Please assign a valid {0} property.", THIRDIDFIELD);

                    //Set error Code
                    messageCode = "Toolkit.VaultTriAssociationBase.IsValidThirdId.ThirdIdFieldNotValid";

                    //Set Params
                    messageParams.Add("#m#ThirdIdField#m#", THIRDIDFIELD);

                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first failure, so only that id's code and parameter
        /// are recorded. Example: with firstId and thirdId both 0, only FirstIdFieldNotValid is
        /// reported.
        /// </summary>
        protected virtual bool IsValidForDelete()
        {
            string methodStep = "";

            try
            {
                methodStep = "Checking properties for deletion.";
                if (IsValidFirstId() && IsValidSecondId() && IsValidThirdId())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }
        /// <summary>
        /// Checks secondId before firstId, unlike IsValidForDelete. With both ids zero, a save
        /// reports SecondIdFieldNotValid while a delete reports FirstIdFieldNotValid.
        /// </summary>
        protected virtual bool IsValidForSave()
        {
            string methodStep = "";

            try
            {
                methodStep = "Checking properties for save.";
                if (IsValidSecondId() && IsValidFirstId() && IsValidThirdId())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }
        /// <summary>
        /// associationId is checked last. When this is reached through Save it always passes,
        /// because Save calls SaveExisting only when Loaded, that is, when associationId is
        /// nonzero.
        /// </summary>
        protected virtual bool IsValidForSaveExisting()
        {
            string methodStep = "";

            try
            {
                methodStep = "Checking validity for saving an existing record.";
                if (IsValidForSave() && IsValidAssociationId() )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }
        /// <summary>
        /// A new record needs only the three ids. associationId is not checked, since SaveNew
        /// replaces it.
        /// </summary>
        protected virtual bool IsValidForSaveNew()
        {
            string methodStep = "";

            try
            {
                methodStep = "Checking validity for saving a new record.";
                if (IsValidForSave())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
        }

        /// <summary>
        /// Updates the row through the save-existing procedure. If validation fails it returns
        /// quietly with the validator's message state and leaves the database untouched. On success
        /// it adds four message parameters; since Save has just cleared messageParams, each key is
        /// added once per call.
        /// </summary>
        protected virtual void SaveExisting()
        {
            string methodStep = "";
            SqlAccessor accessor = null;
            ArrayList parameters = null;

            try
            {
                accessor = new SqlAccessor(connectionStringKey);

                if (IsValidForSaveExisting())
                {
                    if (SP_SAVEEXISTINGNAME.Length == 0)
                    {
                        throw new NotImplementedException("Stored procedure for save existing is not defined.");
                    }

                    methodStep = "Preparing to build save existing parameters.";
                    parameters = new ArrayList();
                    BuildSaveExistingParameters(ref parameters);

                    methodStep = String.Format("Updating {0}/{1}/{2} association record.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    accessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

                    //Set messsage number
                    messageNumber = Messages.Success;

                    //Set message
                    messageText = String.Format("{0}/{1}/{2} Association record: {3} was updated successfully.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD, associationId);
                    
                    //Set error Code
                    messageCode = "Toolkit.VaultTriAssociationBase.SaveExisting.AssociationUpdateSuccessful";

                    //Set Params
                    messageParams.Add("#m#FirstIdField#m#", FIRSTIDFIELD);
                    messageParams.Add("#m#SecondIdField#m#", SECONDIDFIELD);
                    messageParams.Add("#m#ThirdIdField#m#", THIRDIDFIELD);
                    messageParams.Add("#m#AssociationId#m#", associationId);

                }


            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
            finally
            {
                parameters = null;
                accessor = null;
            }

        }
        /// <summary>
        /// Transaction form of SaveExisting. The steps are identical, except that RunSP receives
        /// the caller's connection and transaction.
        /// </summary>
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string methodStep = "";
            SqlAccessor accessor = null;
            ArrayList parameters = null;

            try
            {
                accessor = new SqlAccessor(connectionStringKey);

                if (IsValidForSaveExisting())
                {
                    if (SP_SAVEEXISTINGNAME.Length == 0)
                    {
                        throw new NotImplementedException("Stored procedure for save existing is not defined.");
                    }

                    methodStep = "Preparing to build save existing parameters.";
                    parameters = new ArrayList();
                    BuildSaveExistingParameters(ref parameters);

                    methodStep = String.Format("Updating {0}/{1}/{2} association record.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    accessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

                    //Set messsage number
                    messageNumber = Messages.Success;

                    //Set message
                    messageText = String.Format("{0}/{1}/{2} Association record: {3} was updated successfully.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD, associationId);

                    //Set error Code
                    messageCode = "Toolkit.VaultTriAssociationBase.SaveExisting.AssociationUpdateSuccessful";

                    //Set Params
                    messageParams.Add("#m#FirstIdField#m#", FIRSTIDFIELD);
                    messageParams.Add("#m#SecondIdField#m#", SECONDIDFIELD);
                    messageParams.Add("#m#ThirdIdField#m#", THIRDIDFIELD);
                    messageParams.Add("#m#AssociationId#m#", associationId);

                }


            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
            finally
            {
                parameters = null;
                accessor = null;
            }


        }
        /// <summary>
        /// Inserts a row and stores the number returned by RunSPReturnNumber, requested under the
        /// ASSOCIATIONIDPARAMETER name, as associationId. The success message then includes that
        /// new id.
        /// </summary>
        protected virtual void SaveNew()
        {
            string methodStep = "";
            SqlAccessor accessor = null;
            ArrayList parameters = null;

            try
            {
                if (IsValidForSaveNew())
                {
                    if (SP_SAVENEWNAME.Length == 0)
                    {
                        throw new NotImplementedException("Stored procedure for save new is not defined.");
                    }

                    methodStep = "Preparing to build save new parameters.";
                    accessor = new SqlAccessor(connectionStringKey);
                    parameters = new ArrayList();
                    BuildSaveNewParameters(ref parameters);

                    methodStep = String.Format("Creating {0}/{1}/{2} association record.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    // From here Loaded reflects the returned value, so a return of 0 would leave
                    // the object looking unsaved to the next Save.
                    associationId = accessor.RunSPReturnNumber(SP_SAVENEWNAME, ASSOCIATIONIDPARAMETER, ref parameters);

                    //Set messsage number
                    messageNumber = Messages.Success;

                    //Set message
                    messageText = String.Format("{0}/{1}/{2} Association record: {3} was created successfully.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD, associationId);

                    //Set error Code
                    messageCode = "Toolkit.VaultTriAssociationBase.SaveNew.AssociationInsertSuccessful";

                    //Set Params
                    messageParams.Add("#m#FirstIdField#m#", FIRSTIDFIELD);
                    messageParams.Add("#m#SecondIdField#m#", SECONDIDFIELD);
                    messageParams.Add("#m#ThirdIdField#m#", THIRDIDFIELD);
                    messageParams.Add("#m#AssociationId#m#", associationId);

                }

            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
            finally
            {
                parameters = null;
                accessor = null;
            }


        }
        /// <summary>
        /// Transaction form of SaveNew. The returned id is kept in associationId whatever later
        /// happens to the transaction, because nothing in this class resets it.
        /// </summary>
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string methodStep = "";
            SqlAccessor accessor = null;
            ArrayList parameters = null;

            try
            {
                if (IsValidForSaveNew())
                {
                    if (SP_SAVENEWNAME.Length == 0)
                    {
                        throw new NotImplementedException("Stored procedure for save new is not defined.");
                    }

                    methodStep = "Preparing to build save new parameters.";
                    accessor = new SqlAccessor(connectionStringKey);
                    parameters = new ArrayList();
                    BuildSaveNewParameters(ref parameters);

                    methodStep = String.Format("Creating {0}/{1}/{2} association record in a transaction.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD);
                    associationId = accessor.RunSPReturnNumber(SP_SAVENEWNAME, ASSOCIATIONIDPARAMETER, ref parameters, ref conn, ref trans);

                    //Set messsage number
                    messageNumber = Messages.Success;

                    //Set message
                    messageText = String.Format("{0}/{1}/{2} Association record: {3} was created successfully.", FIRSTIDFIELD, SECONDIDFIELD, THIRDIDFIELD, associationId);

                    //Set error Code
                    messageCode = "Toolkit.VaultTriAssociationBase.SaveNew.AssociationInsertSuccessful";

                    //Set Params
                    messageParams.Add("#m#FirstIdField#m#", FIRSTIDFIELD);
                    messageParams.Add("#m#SecondIdField#m#", SECONDIDFIELD);
                    messageParams.Add("#m#ThirdIdField#m#", THIRDIDFIELD);
                    messageParams.Add("#m#AssociationId#m#", associationId);
                }

            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", methodStep, true, false);
            }
            finally
            {
                parameters = null;
                accessor = null;
            }


        }

        #endregion Protected Methods

        #region iMessageReporter Members

        /// <summary>
        /// 0 after a completed database call and 100 after a rejected id. It is not reset at the
        /// start of a call, so after an exception it still holds the previous outcome.
        /// </summary>
        public virtual int MessageNumber
        {
            get { return messageNumber; }
        }

        public virtual string MessageText
        {
            // Built on each read by LocalizationHelper from messageCode and messageParams, rather
            // than by returning the messageText field.
            get { return LocalizationHelper.GetMessage(messageCode, messageParams); }
        }
        public virtual string MessageCode
        {
            get { return messageCode; }
        }
        public virtual VaultHashtable MessageParams
        {
            get { return messageParams; }
        }

        #endregion iMessageReporter Members

    }
}
