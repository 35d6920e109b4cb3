using System;
using System.Reflection;
using System.ComponentModel;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
    /// <summary> 
    /// EnumHelper class provides a few helper
    /// methods for parsing enumerations.
    /// </summary>
    public class EnumHelper
    {
        protected EnumHelper() { }
        
        /// <summary>
        /// This method uses smart parsing to attempt to parse an enum, otherwise looping
        /// through looking for a match.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="value"></param>
        /// <param name="ignoreCase"></param>
        /// <param name="defaultEnumValue"></param>
        
        public static object OptimisticParse(Type enumType, string value, bool ignoreCase, object defaultEnumValue)
        {
            try
            {
                bool success=false;
                object enumValue=null;
    
                // Names are compared by hand first so a value that is not a name, such as a
                // number, returns the default instead of being parsed.
                string[] names = Enum.GetNames(enumType);
    
                if (ignoreCase == true)
                {
                    foreach(string s in names) 
                    { 
                       // Compares upper-cased strings, so the case rules follow the current
                       // culture.
                       if (s.ToUpper() == value.ToUpper() ) 
                       {
                        enumValue = Enum.Parse(enumType, value, true);
                        success = true;
                        break;
                       }
                    }
                }
                else 
                {
                    foreach(string s in names) 
                    { 
                       if (s == value ) 
                       {
                        enumValue = Enum.Parse(enumType, value, false);
                        success = true;
                        break;
                       }
                    }
                }

                // With no match the caller's default comes back as given, without any type check.
                if (success) 
                    return enumValue;
                else
                    return defaultEnumValue;

            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", "", true, false);
            }
        }
        
        
        /// <summary>
        /// This method uses reflexion to pull out the description
        /// attribute of a value in an enum.
        /// </summary>
        /// <param name="value">Enum Value to retrieve</param>
        /// <returns>String containing the description attribute of the Enum</returns>
		public static string DescriptionFromEnum(Enum value)
		{
			// GetField returns null for a value that is not a named member, such as combined
			// flags; such a value has no attributes and gives its ToString.
			System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());
			DescriptionAttribute[] attributes = (fi == null) ? null : (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
			else
                return value.ToString();
		}     
	}
}
