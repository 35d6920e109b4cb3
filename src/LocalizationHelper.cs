/*
 * Turns a message resource key and a table of parameters into localized text. The resource base
 * name and assembly come from two appSettings values, and a ResourceManager looks up the string.
 * Each parameter replaces its {key} placeholder; for keys containing #mc#, the parameter value
 * names another resource whose text is substituted instead. Every failure, including a missing
 * resource or leftover markers, is wrapped in a VaultException.
 */
using System;
using System.Configuration;
using System.Resources;
using System.Reflection;
using System.Collections;
namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
    internal class LocalizationHelper
    {
        #region Public Methods 
        public static string GetMessage(string key, System.Collections.Hashtable messageParams)
        {
            ResourceManager rm = null;
            string methodName = "";
			
            try
            {
                // A null or blank key falls back to DefaultMessageKeyNotFound instead of failing.
                if (key == null || key.Trim().Length == 0) 
                {
                    key = "DefaultMessageKeyNotFound";
                }

                string resourceMessage = null;
                string baseName = ConfigurationSettings.AppSettings["ResourcesBaseName_BusinessObjectMessages"];
                string assemblyName= ConfigurationSettings.AppSettings["ResourcesAssembly_BusinessObjectMessages"];
                // The assembly and ResourceManager are created again on each call.
                Assembly assembly = Assembly.Load(assemblyName);
                rm = new ResourceManager(baseName, assembly);

                #region GetString
                try 
                {
                    resourceMessage = rm.GetString(key);
                }
                catch (MissingManifestResourceException ex) 
                {
                    methodName = "Error while executing rm.GetString(key) method";
                    throw new VaultException(ex, "", methodName);
                }
                catch(Exception ex) 
                {
                    methodName = "Error while executing rm.GetString(key) method";
                    throw new VaultException(ex, "", methodName);
                }
                #endregion

                #region resourceMessage validation
                // GetString gives null for an unknown key, and that is turned into an error naming
                // the key.
                if (resourceMessage == null)
                {
                    methodName = "Validating if resource messsage is null";
                    VaultException vex = new VaultException("A null message is returned from the resource file for the key:" + key);
                    throw new VaultException(vex,"",methodName);
                }
                #endregion

                #region formatting the resource string with passed in Hashtable parameters.
                // For example, with key #m#VariableName#m# mapped to X, every {#m#VariableName#m#}
                // in the text becomes X.
                foreach(string curKey in messageParams.Keys)
                {
                    if(curKey.IndexOf("#mc#") >= 0)
                    {
                        string subKeyName = (string)messageParams[curKey];
                        string subKeyValue = rm.GetString(subKeyName);

                        resourceMessage = resourceMessage.Replace("{" + curKey + "}", subKeyValue);
                    }
                    else
                    {
                        resourceMessage = resourceMessage.Replace("{" + curKey + "}", messageParams[curKey].ToString());
                    }
                }

                // Any #mc# still in the text, or #m# beyond its first character, is taken as a
                // placeholder without a matching parameter and raises an error.
                if (resourceMessage.IndexOf("#mc#") >= 0 || resourceMessage.IndexOf("#m#") > 0) 
                {
                    methodName = "replacing the parameters in the resource message string";
                    VaultException vex = new VaultException("one or more parameters in the resource message are not replaced in the messsage string, " + resourceMessage);
                    throw new VaultException(vex,"",methodName);
                }
                #endregion

                return resourceMessage;
            }
            catch (Exception ex)
            {
                methodName = "Executing LocalizationHelper.GetMessage()";
                // Errors thrown above, already VaultExceptions, are wrapped once more here.
                throw new VaultException(ex, "", methodName);
            }
        }
        #endregion
    }
}
