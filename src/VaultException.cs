using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections;
using System.Web;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Toolkit{
	/// <summary>
	/// Preserves all in formation of an exception as thrown from the DataAccess and Toolkit dlls.
	/// Handling refers to inserting the Vault Errors table of information about what went wrong in an operation.
	/// I have overloaded constructors for the class in order to support all of the .NET constructors to pull
	/// the inner exception where appropriate. I have removed all methods that are provided by the 
	/// base exception class. For now we are not generating error codes for each error. In onsideration is
	/// defining an error number for different situations that can arise during an exception. Also note that
	/// when an exception is handled by using the Handle method, that method is overloaded to accept a user
	/// ID from the logon page in the event that we are not trapping it from HttpServer.
	/// </summary>
	public sealed class VaultException : ApplicationException
	{

		#region Editable Members

		private int exceptionId;
		private int number;
		private string action;
		private string additionalInfo;
		private bool exceptionHandled;
		private bool displayToClient;
		private string logonUser;
		private ExceptionTypes exceptionType;
		/// <summary>
		/// This is kept as a local-time string from DateTime.Now.ToString() and sent as a DateTime
		/// parameter, so it relies on the database parsing the server's culture format.
		/// </summary>
		private string exceptionDate;
		private string connectionStringKey;
		/// <summary>
		/// The exception handed to Handle when this one was built without an inner exception; its
		/// message, source and stack trace are the ones logged.
		/// </summary>
		private Exception handledException;

		#endregion
		#region Public Enumerations

		/// <summary>
		/// Constants to classify the type of exception. Supports the creating of specific
		/// exceptions for cataloging purposes.
		/// </summary>
		public enum ExceptionTypes
		{
			Generic=1,
			MSSqlServer=2,
			OLEDB=3,
			Oracle=4,
			FileNotFound=5
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// Returns/is a string that contains the database connection assigned to the object.
		/// </summary>
		public string ConnectionStringKey
		{
			get
			{
				return(connectionStringKey);
			}
			set
			{
				connectionStringKey = value;
			}
		}//end ConnectionString Property

		/// <summary>
		/// Returns/is an integer that contains the key of the exception being handled.
		/// </summary>
		public int ExceptionID
		{
			get
			{
				return(exceptionId);
			}
			set
			{
				exceptionId = value;
			}
		}//end ExceptionId

		/// <summary>
		/// Returns/is an integer that contains the number of the exception being handled.
		/// </summary>
		public int Number
		{
			get
			{
				return(number);
			}
			set
			{
				number = value;
			}
		}//end Number

		/// <summary>
		/// Returns/is a string that contains the task the object was processing when the exception was raised.
		/// </summary>
		public string Action
		{
			get
			{
				return(action);
			}
			set
			{
				action = value;
			}
		}//end Action

		/// <summary>
		/// Returns/is a string that contains any available information beyond the message attached to the exception.
		/// </summary>
		public string AdditionalInfo
		{
			get
			{
				return(additionalInfo);
			}
			set
			{
				additionalInfo = value;
			}

		}//end AdditionalInfo

		/// <summary>
		/// Returns/is a boolean that states whether or not the exception has been handled by inserting the error
		/// information into the database.
		/// </summary>
		public bool ExceptionHandled
		{
			get
			{
				return(exceptionHandled);
			}
			set
			{
				exceptionHandled = value;
			}

		}//end ExceptionHandled

		/// <summary>
		/// Returns/is a boolean that states whether or not the body of the exception is returned to the Web Services
		/// when an exception is raised. I have left out the fault code and factor properties of the soap exception
		/// class because we don't plan on using the SoapHttpClientProtocol class. THis means that we will not get
		/// anything resembling a current URI for where the exception occurred. We will need to use our own mechanism
		/// for that if ti is important.
		/// </summary>
		public bool DisplayToClient
		{
			get
			{
				return displayToClient;
			}
			set
			{
				displayToClient = value;
			}
		}//end DisplayToClient

		/// <summary>
		/// Returns/is a string that will be assigned to the exception when it is handled for persistence.
		/// The data access layer will create providers that will supprot authentication methods for databases
		/// so that we do not have to be intimately familiar with the HTTPContext class. For now we obtain
		/// the value out of the HttpContext so that the accessor doesn't change against the clearinghouse.
		/// </summary>
		public string LogonUser
		{
			get
			{
				return(logonUser);
			}
			set
			{
				logonUser = value;
			}
		}//end LogonUser
	
		/// <summary>
		/// Returns a string that represents the date/time when the exception was raised. This string
		/// is set in the constructor for this class.
		/// </summary>
		public string ExceptionDate
		{
			get
			{
				return(exceptionDate);
			}
		}
		#endregion
		#region Constructors

		/// <summary>
		/// Defines a constructor for a new instance of the VaultException without an error messae.
		/// </summary>
		public VaultException()
		{
			Initialize();
		}//end Constructor ()

		/// <summary>
		/// Defines a constructor for a new instance of the VaultException with a message.
		/// </summary>
		public VaultException(string message) : base(message)
		{
			Initialize();
		}//end Constructor (msg)

		/// <summary>
		/// Defines a constructor for a new instance of the VaultException that supports inner exceptions.
		/// </summary>
		public VaultException(string message, Exception inner) : base(message, inner)
		{
			Initialize();
		}//end Constructor

		/// <summary>
		/// Defines a constructor for a new instance of the VaultException class. The first parameter is required
		/// and should be any .Net exception like CatchableException, the third and fourth parameters do not have to be defined.
		/// The remaining parameters accept values for the following fields: currentAction, handleError, and displayToClient.
		/// The last parameter is the inner exception that you cna get by using the constructor from the base class.
		/// </summary>
		/// <param name="oe"></param>
		/// <param name="currentUser"></param>
		/// <param name="currentAction"></param>
		/// <param name="handleError"></param>
		/// <param name="displayToClient"></param>
		public VaultException(
			Exception oe, 
			string currentUser, 
			string currentAction, 
			bool handleError, 
			bool displayToClient) 
			: base(oe.Message, oe)
		{
			
			try
			{
				Initialize();
				this.Source = oe.Source;
				PopulateProperties(oe, currentUser, currentAction, displayToClient);
				// With handleError set, constructing the exception writes the error row. If that
				// insert fails, the constructor throws the insert failure instead of this
				// exception.
				if(handleError && !ExceptionHandled)
				{
					HandleFromProperties();
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		}//end Constructor ("psuedo-assembler")

		/// <summary>
		/// Defines a constructor that wraps an exception without handling it; the caller decides when to Handle.
		/// </summary>
		public VaultException(Exception oe, string currentUser, string currentAction)
			: this(oe, currentUser, currentAction, false, false)
		{
		}//end Constructor (oe, user, action)
		#endregion
		#region Private Methods

		/// <summary>
		/// Concatenates the task parameter to the Source parameter.
		/// </summary>
		/// <param name="task"></param>
		/// <returns></returns>
		private string AddTaskToSource(string task)
		{
			string retVal = "";

			try
			{
				if(task.Length > 0)
				{
					// Each call appends more text to Source. Calling it twice would add the task
					// twice.
					this.Source = this.Source + "(Current Task: " + task + ")";
					retVal = this.Source;
				}
				return(retVal);
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		}//end AddTaskToSource

		/// <summary>
		/// Checks the Exception Exception parameter and returns a type that corresponds to the Custom usage.
		/// </summary>
		/// <param name="oe"></param>
		/// <returns></returns>
		private ExceptionTypes DetermineExceptionType(Exception oe)
		{
			Type oeType=null;
			ExceptionTypes retVal = ExceptionTypes.Generic;

			try
			{
				//get the exception type
				oeType = oe.GetType();

				// Matches on the short type name only, so subclasses of these types fall through
				// to Generic. The OleDbError and SqlError cases never match here, because those
				// types are not exceptions.
				switch(oeType.Name)
				{
					case "Exception":
						retVal = ExceptionTypes.Generic;
						break;
					case "SqlException":
						retVal = ExceptionTypes.MSSqlServer;
						break;
					case "SqlError":
						retVal = ExceptionTypes.MSSqlServer;
						break;
					case "OleDbException":
						retVal = ExceptionTypes.OLEDB;
						break;
					case "OleDbError":
						retVal = ExceptionTypes.OLEDB;
						break;
					case "OracleException":
						retVal = ExceptionTypes.Oracle;
						break;
					default:
						retVal = ExceptionTypes.Generic;
						break;
				}
				return(retVal);
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		}//end DetermineExceptionType

		/// <summary>
		/// Inserts a record into the database about the reason for an exception being thrown when the 
		/// public method HandleError is called. The collection being passed to the SqlAccessor contains
		/// the parameter object that is defined in the stored procedure block of CreateError and will be 
		/// the tool that is used to process the information that is being received from an exception.
		/// </summary>
		/// <returns></returns>
		private bool HandleFromProperties()
		{
			try
			{
				Insert();
				// Set only after the insert succeeds, so a failed insert leaves the exception
				// unhandled and Handle can try again.
				exceptionHandled = true;
				return(true);
			}
			catch(Exception ex)
			{
				//anything going wrong here will be handled by the method calling the HandleError method
				//this is because we have altered the regular exception => database insert operation to raise
				//an exception if something goes wrong. This is because the transactional scale of our business logic
				//supports atomic actions, and if one of the actions returns false, the entire transaction needs to
				//be rolled back.
				throw(ex);
			}
		}//end HandleFromProperties
		
		/// <summary>
		/// Inserts a new error tracking record into the database and sets the ErrorID returned up to the calling object.
		/// </summary>
		private int Insert()
		{
			SqlAccessor accessor=null;
			ArrayList parameters=null;

			try
			{	
				accessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				Exception detail = (handledException != null) ? handledException : this;
				Exception inner = (handledException != null) ? handledException : this.InnerException;

				// Several values are longer than their declared sizes allow, for example message
				// plus AdditionalInfo against 1000 and a stack trace against 2000. Whether the
				// accessor truncates these is not decided here.
                parameters.Add(new SqlAccessor.Parameter("@ErrorDate", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, this.exceptionDate, 2));
				parameters.Add(new SqlAccessor.Parameter("@LogonUser", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.logonUser, 24));
				parameters.Add(new SqlAccessor.Parameter("@Source", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, detail.Source, 256));
				parameters.Add(new SqlAccessor.Parameter("@CurrentTask", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.action, 256));
				parameters.Add(new SqlAccessor.Parameter("@ErrorNumber", SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, this.number, 4));
				//if else for message break up on custom error dlls
				if(exceptionType == ExceptionTypes.MSSqlServer || exceptionType == ExceptionTypes.OLEDB || exceptionType == ExceptionTypes.Oracle)
					parameters.Add(new SqlAccessor.Parameter("@ErrorMessage", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, detail.Message + " - " + this.AdditionalInfo, 1000));
				else
					parameters.Add(new SqlAccessor.Parameter("@ErrorMessage", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, detail.Message, 1000));

				//another if else on .net exception stuff
				if(inner != null)
				{
					if(inner.TargetSite != null)
					{
						parameters.Add(new SqlAccessor.Parameter("@TargetSite", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, inner.TargetSite.ToString(), 256));
					}
					else
					{
						parameters.Add(new SqlAccessor.Parameter("@TargetSite", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, DBNull.Value, 256));
					}
					parameters.Add(new SqlAccessor.Parameter("@StackTrace", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, inner.StackTrace, 2000));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@TargetSite", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, DBNull.Value, 256));
					parameters.Add(new SqlAccessor.Parameter("@StackTrace", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, DBNull.Value, 2000));
				}
				parameters.Add(new SqlAccessor.Parameter("@Severity", SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, 0, 4));
                parameters.Add(new SqlAccessor.Parameter("@BatchID", SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input, DBNull.Value, 4));

				// This runs outside any caller transaction and through its own connection key. The
				// key is never set in the shown code, so it stays at its default.
				ExceptionID = accessor.RunSPReturnNumber("CreateError", "@ErrorID", ref parameters);

				return ExceptionID;
			}
			catch(Exception oe)
			{
				throw(oe);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}//end Insert
		
		/// <summary>
		/// Housekeeping for constructors in order to maintain consistency.
		/// </summary>
		private void Initialize()
		{
			try
			{
				exceptionHandled = false;
				displayToClient = false;
				additionalInfo = "";
				action = "";
				logonUser = "";
				exceptionType = ExceptionTypes.Generic;
                exceptionDate = System.DateTime.Now.ToString();
			}
			catch(Exception oe)
			{
				throw(oe);
			}
		}//end Initialize
		
		/// <summary>
		/// Inspects httpContext.CurrentUser and returns the name of the logedon user when constructing the database key.
		/// </summary>
		private string GetHttpUser()
		{
			HttpContext context=null;
			string retVal = "";

			try
			{
				//see if this is an httpsession
				context = HttpContext.Current;
				// Outside a web request, or with no session, the result is an empty string, not
				// "unknown". "unknown" is returned only when a session exists but has neither a
				// stored name nor a User.
				if(context != null)
				{
					if(context.Session != null)
					{
						// A name stored in the session takes precedence over the authenticated
						// identity.
						if(context.Session["CurrentUserName"] == null)
						{
							if(context.User != null)
							{
								retVal = context.User.Identity.Name;
							}
							else
							{
								retVal = "unknown";
							}
						}
						else
						{
							retVal = context.Session["CurrentUserName"].ToString();
						}
					}
				}
				return(retVal);
			}
			catch(Exception ex)
			{
				throw(ex);
			}
			finally
			{
				context = null;
			}
		}//end GetHttpUser

		/// <summary>
		/// Takes the message, action, and state parameters of the exception and assigns them to the related
		/// properties of the class prior to inserting into the error tracking table. Since this class can handle
		/// exceptions resulting from the DataAccess classes as well as the Toolkit classes, I have created an
		/// overloaded PopulateProperties method to address that eventuality.
		/// </summary>
		private void PopulateProperties(Exception oe, string currentUser, string action, bool displayToClient)
		{
			try
			{
				exceptionType = DetermineExceptionType(oe);
				// An explicit user wins. Otherwise the user comes from the HTTP context, which is
				// how the logon page can supply a name before one exists in the session.
				if(currentUser == "" || currentUser == null)
					logonUser = GetHttpUser();
				else
					logonUser = currentUser;
				// Only the first non-empty action is kept. Handle passes "" so that it does not
				// overwrite the task recorded when the exception was built.
				if(this.action == "")
				{
					this.action = action;
				}
				this.displayToClient = displayToClient;

				switch(exceptionType)
				{
					case ExceptionTypes.MSSqlServer:
						// This cast is valid because MSSqlServer is only chosen for the type name
						// "SqlException".
						PopulatePropertiesSqlException((SqlException)oe);
						break;
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		}//end PopulateProperties

		/// <summary>
		/// Gets additional information for SQL Server - based exceptions. In a similar manner we are considering this
		/// function for Oracle and MS Access exceptions since those exceptions contain similar properties.
		/// </summary>
		private void PopulatePropertiesSqlException(SqlException oe)
		{
			try
			{
				additionalInfo = "Additional SQL Error Information: ";
				additionalInfo += " SQL Error Number - " + oe.Number.ToString();
				if(oe.Server != null)
				{
					additionalInfo += " SQL Server - "+ oe.Server;
				}
				if(oe.Procedure != null)
				{
					additionalInfo += " Stored Procedure - " + oe.Procedure;
				}
				additionalInfo += " State - " + oe.State.ToString();
				additionalInfo += " Line Number - " + oe.LineNumber.ToString();

				//this info will be appended to the exception message field when handled.
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		}//end PopulatePropertiesSqlException
		
		/// <summary>
		/// Checks to see if the exception has been handled that was passed in. If not handled, the method populates the exceptions properties,
		/// and calls the handlefromproperties method. This overload is necessary when we have no logon user from HttpContext data (logon.aspx)
		/// and we have to pass one in because the default parameter is empty, then the call to GetHttpUser defaults to unknown in the IF block of 
		/// that method.
		/// </summary>
		public bool Handle(Exception oe, string logonUser)
		{
			try
			{
				// Because of this guard, rethrowing and handling the same VaultException again at
				// each layer writes only one error row.
				if(!ExceptionHandled)
				{
					if(this.InnerException == null && oe != this)
					{
						handledException = oe;
					}
					PopulateProperties(oe, logonUser, "", displayToClient);
					return(HandleFromProperties());
				}
				else
				{
					return(true);
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		}//end Handle

		/// <summary>
		/// Handles the exception with the user taken from the HttpContext.
		/// </summary>
		public bool Handle(Exception oe)
		{
			return(Handle(oe, ""));
		}//end Handle (oe)

		#endregion
	}//end VaultException
}
