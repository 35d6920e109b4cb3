/*
 * Reads per-program settings for the current web request. A cache key is built from the request
 * host, the program URN kept in session state and a segment code. The name/value records for that
 * key are loaded by stored procedure into the ASP.NET cache, with an expiry taken from
 * configuration. GetProgramInformationList guards the first load with a placeholder entry and two
 * locks, so concurrent requests share one load per expiry. GetProgramVariable searches that list
 * by name and records a not-found message in the inherited message fields, and GetConfigElement
 * reads a required appSettings value.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Threading;
using Obvifen.PRIVAVEX.DataAccess;
using System.Collections.Specialized;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
    using System;
    using System.Collections;
    using Obvifen.Loyalty.Core.SiteSettings;
    using System.Configuration;
 
	/// <summary> 
	/// AppConfig provides a pseudo-singleton class for retrieving program variables.
	/// This class extends the VaultCollectionBase to allow for a list of objects to be
	/// returned to the calling program.  The main collection is the program information
	/// list and its corresponding ProgramInformation VaultObjectBase object.
	/// </summary>
	public sealed class AppConfig : VaultCollectionBase
	{
		#region Collection Class Specific Declarations

		/// <summary>
		/// Inside this class, Messages means this nested class, so Messages.Success resolves to the
		/// VaultObjectBase.Messages constant 0. InvalidProgramVariable adds code 25 as a property
		/// rather than a constant.
		/// </summary>
		public class Messages : VaultObjectBase.Messages 
		{
			/// <summary>Notify user the program variable retrieval was not valid. </summary>
			public static int InvalidProgramVariable
			{
				get
				{
					return 25;
				}
			}
		}

        #endregion

        /// <summary>
        /// appSettings key that GetCacheTime reads for the cache lifetime in minutes.
        /// </summary>
        private const string rateKey = "ProgramInformationRefreshRate";
        /// <summary>
        /// Shared by every instance and request: it guards instanceCount and the first-phase
        /// placeholder insert, and it is the fallback lock when the cache entry is gone.
        /// </summary>
        private static object lockObject = new object();
        private static int instanceCount = 0;

        public static int InstanceCount
        {
            get { return AppConfig.instanceCount; }
        }

        private int errorID = 0;
        public int ErrorID
        {
            get { return errorID; }
        }

		#region Constructor

		/// <summary>Constructor for the AppConfig</summary>
		private AppConfig()
		{  	
			// Every construction, including each GetInstance call, increments the shared count
			// under the lock so concurrent requests do not lose increments.
			lock (lockObject)
			{
				instanceCount++;
			}
		}

		#endregion

        private static string GetCacheKey(string segmentCode)
        {
            // The program URN is resolved once per session, and later calls reuse the session
            // value, so a session keeps the first URN it gets.
            if (System.Web.HttpContext.Current.Session.Contents["CurrentProgramUrn"] == null)
            {
                SetCurrentProgramUrn();
            }

           // The key is the host without dots, then the URN, a fixed tag and the segment. For host
           // a.b.c, URN U1 and segment GOLD it is abcU1ProgramSegmentGOLD, so each site, program
           // and segment is cached separately.
           return (System.Web.HttpContext.Current.Request.Url.DnsSafeHost.Replace(".", "") +  System.Web.HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString() + "ProgramSegment" + segmentCode);
        }


        public static void SetCurrentProgramUrn()
        {
            try
            {
                // The dotless host is the lookup argument, the same form used in the cache key.
                // Any failure is wrapped with the original as the inner exception.
                string programUrn = ProgramWebsiteManager.GetProgramUrnByUrl(System.Web.HttpContext.Current.Request.Url.DnsSafeHost.Replace(".", string.Empty));

                System.Web.HttpContext.Current.Session.Contents["CurrentProgramUrn"] = programUrn;
            }
            catch (Exception exception)
            {
                throw new Exception("error retrieving Current Program Urn", exception);
            }
        }

        private static int GetCacheTime()
        {
            int cacheInMinutes;
            try
            {
                // A missing key gives null and a non-numeric value fails to parse, and either
                // failure falls back to 10 minutes.
                cacheInMinutes = int.Parse(ConfigurationSettings.AppSettings.Get(rateKey));
            }
            catch
            {
                cacheInMinutes = 10; // this is the default refresh rate in minutes.
            }
            return cacheInMinutes;
        }
        
        /// <summary>
        /// Returns a new instance of the AppConfig.
        /// </summary>
        /// <returns>AppConfig that contains the config.</returns>
        public static  AppConfig GetInstance()
		{
			// Each call returns a fresh object with its own message state; instances share only
			// the static lock and count.
			return new AppConfig();
		}

        public static List<ProgramInformation> GetProgramInformationList(string segmentCode)
        {
             string methodName = "";
             string key = GetCacheKey(segmentCode);
             List<ProgramInformation> progInfo = null;

             try
             {
                 // First phase: under the shared lock, an absent entry is filled with the marker
                 // string programInfo plus the key. It is rechecked inside the lock so only one
                 // marker is stored.
                 if (System.Web.HttpContext.Current.Cache[key] == null)
                 {
                     bool lockTaken = false;
                     try
                     {
                         Monitor.Enter(AppConfig.lockObject, ref lockTaken);
                         if (System.Web.HttpContext.Current.Cache[key] == null)
                         {
                             // Item not yet in cache
                             System.Web.HttpContext.Current.Cache[key] = "programInfo" + key;
                         }
                     }
                     finally
                     {
                         if (lockTaken) Monitor.Exit(AppConfig.lockObject);
                     }
                 }

                 // The second phase runs only while the entry is still the marker, that is before
                 // a list has been stored for this key.
                 if (Convert.ToString(System.Web.HttpContext.Current.Cache[key]) == "programInfo" + key)
                 {
                     bool lockPI = false;
                     object cacheLock = null;
                     try
                     {
                         // The cached marker object itself becomes the lock, so loads for
                         // different keys do not block each other; the shared lock is used if the
                         // entry has vanished. The recheck inside lets one waiting thread load
                         // while the rest find the list and skip.
                         Monitor.Enter(cacheLock = System.Web.HttpContext.Current.Cache[key] ?? AppConfig.lockObject, ref lockPI);
                         if (Convert.ToString(System.Web.HttpContext.Current.Cache[key]) == "programInfo" + key)
                         {
                             progInfo = LoadProgramInfoVariables(segmentCode);

                             // The list is stored with an absolute expiry of now plus the
                             // configured minutes and no sliding expiry, and Insert replaces the
                             // marker.
                             System.Web.HttpContext.Current.Cache.Insert(key, progInfo, null,
                                 DateTime.Now.AddMinutes(AppConfig.GetCacheTime()), TimeSpan.Zero,
                                 System.Web.Caching.CacheItemPriority.Low, null);
                         }
                     }
                     finally
                     {
                         if (lockPI) Monitor.Exit(cacheLock);
                     }
                 }
             }
             catch (Exception ex)
             {
                 throw new VaultException(ex, "", methodName, false, false);
             }

             // The entry may have expired or been evicted since the checks above: the list this
             // request loaded is returned, else the cached one, else it is loaded now.
             return progInfo ?? (System.Web.HttpContext.Current.Cache[key] as List<ProgramInformation>) ?? LoadProgramInfoVariables(segmentCode);
        }
        
        /// <summary>
        /// Retrieves the program variable's value based on the passed in variable name, using the
        /// cached program information list for the given program code.
        /// </summary>
        /// <param name="variableName">String containing the variable name.</param>
        /// <param name="programCode">Program Code for what segment of customers is experiencing the website</param>
        /// <returns>String containing the String value of the variable name param.</returns>
        public string GetProgramVariable(string variableName, string programCode)
        {
            // Message state is reset on every call so a previous lookup's not-found result does
            // not carry over.
            errorID = 0;
            messageText = "";
            messageNumber = Messages.Success;
            messageCode = "";
            messageParams.Clear();

            bool progVarFound = false;

            try
            {
                string progVarValue = "";

                // A linear, case-sensitive search in which the first record whose Name equals
                // variableName wins.
                foreach (ProgramInformation programInformation in GetProgramInformationList(programCode)) 
                {
                    if (variableName == programInformation.Name) { progVarValue = programInformation.Value.ToString(); messageNumber = Messages.Success; progVarFound = true; break; }
                }

                // When nothing matches, an empty string is returned and the message fields record
                // code 25, with the variable name as the #m#VariableName#m# parameter for the
                // localized text.
                if (!progVarFound)
                {
                    messageNumber = Messages.InvalidProgramVariable;
                    messageText = variableName + " is not a valid program variable.";
                    messageCode = "Toolkit.AppConfig.GetProgramVariable.ProgramVariableNotValid";
                    messageParams.Add("#m#VariableName#m#", variableName);
                }

                return progVarValue;
            }
			catch(Exception ex)
			{
				throw new VaultException(ex, "", "", false, false);
			}
        }

        [Obsolete("Please use the GetProgramVariable method which contains a program code.  This method will always return program defaults.  NOT THE SEGMENT Overrides.", false)]
        public string GetProgramVariable(string variableName)
        {
            // Passes the segment code PROGRAM, so segment-specific overrides are never read.
            return GetProgramVariable(variableName, "PROGRAM");
        }
		
		#region Strongly-Typed CollectionBase Abstract Method Implementation
		/// <summary>
		/// Sorting is not supported for this collection.
		/// </summary>
		public override int Compare(object x, object y)
		{
			// Sort on this collection therefore throws, and the base Sort wraps the error.
			throw new NotSupportedException();
		}

		#endregion
        
        private static List<ProgramInformation> LoadProgramInfoVariables(string segmentCode) 
        {
            SqlDataReader sqlData = null;
            SqlAccessor sqlMethodAccessor = null;
            ArrayList methodParameters = null;

            ProgramInformation programInfo = null;
            List<ProgramInformation> programInfoList = new List<ProgramInformation>();

            try
            {
                sqlMethodAccessor = new SqlAccessor();
                methodParameters = new ArrayList();
                // The segment code and URN parameters are sent with sizes 24 and 255.
                methodParameters.Add(new SqlAccessor.Parameter("@SegmentValueCode", SqlAccessor.DataTypes.String, SqlAccessor.ParamDirections.Input, segmentCode, 24));
                // Reads the URN stored by SetCurrentProgramUrn; GetProgramInformationList makes
                // sure it is set first through GetCacheKey.
                string programUrn = System.Web.HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString();
                methodParameters.Add(new SqlAccessor.Parameter("@ProgramUrn", SqlAccessor.DataTypes.String, SqlAccessor.ParamDirections.Input, programUrn, 255));

                sqlData = sqlMethodAccessor.RunSPReturnDataReader("GetProgramInformationList", ref methodParameters);

                // Each row becomes one record filled by SetValues. No rows give an empty list,
                // which is then cached like any other.
                while (sqlData.Read())
                {
                    programInfo = new ProgramInformation();
                    programInfo.SetValues(sqlData);
                    programInfoList.Add(programInfo);
                }
            }
            catch (VaultException vex)
            {
                // Vault exceptions are handled and then rethrown; other exceptions are wrapped
                // with a fixed message.
                vex.Handle(vex, "");
                throw vex;
            }
            catch (Exception ex)
            {
                throw new VaultException("Error Loading program information variables", ex);
            }
            finally
            {
                methodParameters = null;
                sqlMethodAccessor = null;
                if (sqlData != null)
                {
                    // The reader is closed on both success and failure.
                    sqlData.Close();
                    sqlData = null;
                }
            }

            return programInfoList;
        }

        public string GetConfigElement(string key)
        {
            try
            {
                // Returns the value only when it is present and not blank. A blank value, a
                // missing key or a missing appSettings section each throw with their own message.
                NameValueCollection sAll =
                    (NameValueCollection)ConfigurationSettings.GetConfig("appSettings");
                if (sAll != null)
                {
                    string sConfig = sAll[key];
                    if (sConfig != null)
                    {
                        if (!sConfig.Trim().Equals(""))
                        {
                            return sConfig;
                        }
                        else
                        {
                            throw new Exception(
                                "The Key " + key + " was empty in the configuration file");
                        }
                    }
                    else
                    {
                        throw new Exception(
                            "Could not retrieve key " + key + " from web.config");
                    }
                }
                else
                {
                    throw new Exception(
                        ("The appSettings element does not exist in the web.config file. This " +
                             "element is necessary to for the application to find the database " +
                             "connection string."));
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
