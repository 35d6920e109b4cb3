using System;
using System.Data.SqlClient;
using System.Collections;
using System.Text.RegularExpressions;

using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary> 
	/// ObscenityFilter provides methods for loading and checking restricted words.  
	/// This class extends the VaultCollectionBase to allow for a list of objects to be
	/// returned to the calling program.
	/// </summary>
	public class ObscenityFilter : VaultCollectionBase
	{
		/// <summary> Private constant holding the column name in the database for the restrictedwords.</summary>
		private const string WORDFIELD =  "Word";

		/// <summary> Protected variable to hold boolean to determine if the collection is loaded. </summary>
		protected bool loaded;

		#region Constructors

		/// <summary>
		/// The ObscenityFilter constructor.
		/// </summary>

		public ObscenityFilter () {}

		#endregion
		
		#region Public Members

		/// <summary>
		/// Gets the boolean variable that decides whether the collection is loaded or not.
		/// </summary>
		public virtual bool Loaded
		{
			get
			{
				return loaded;
			}
		}
		#endregion

		#region Default Indexer

		/// <summary>
		/// This string indexer hides the base object indexer, so words are read and written as
		/// strings.
		/// </summary>
		public string this[int pIndex]
		{
			get { return (string) (List[pIndex]); }
			set { List[pIndex] = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// This method manages the addition of an object to the collection.
		/// </summary>
		public virtual int Add(string obsceneWord)
		{
			string  methodName = "";

			try
			{
				methodName =  "Adding the restricted word to the ObscenityFilter collection.";
				return List.Add(obsceneWord);
			}
			catch(VaultException ex1)
			{
				ex1.Handle(ex1, "");
				throw ex1;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodName);
			}
		}

		#region Strongly-Typed CollectionBase Abstract Method Implementation
		
		/// <summary>
		/// Sorting is not supported for this collection.
		/// </summary>
		public override int Compare(object x, object y) 
		{
			throw new NotSupportedException();
		}
		#endregion
		
		/// <summary>
		/// This method loads all the restricted words from the database into the collection(ArrayList).
		/// </summary>
		public virtual void LoadRestrictedWordsList()
		{
			SqlDataReader			sqlData			= null;
			SqlAccessor				objAccessor		= null;
			ArrayList				restrictedWordParameters	= null;
			string					methodName		= "";

			
			try
			{
				messageCode = "";
				messageParams.Clear();

				methodName =  "Creating object instance";
				objAccessor = new SqlAccessor(ConnectionStringKey);
				restrictedWordParameters = new ArrayList();

				methodName =  "Executing the stored procedure to load Restricted Words.";
				
				sqlData = objAccessor.RunSPReturnDataReader("GetRestrictedWordList",ref restrictedWordParameters);

				methodName =  "Looping thru the DataReader object.";
				
				while (sqlData.Read()) 
				{
					// Rows are appended without clearing, so loading again adds duplicate words.
					List.Add(SqlAccessor.GetStringValue(sqlData, WORDFIELD));
				}
				
				methodName =  "Checking the item count of the collection to determine if the collection is loaded.";
				
				// An empty list leaves loaded false, so every later check queries the database
				// again.
				if (List.Count == 0) 
				{
					messageNumber = Messages.OperationFailed;
					messageText = "No Restricted Words exist.";
					messageCode = "Toolkit.ObscenityFilter.LoadRestrictedWordsList.RestrictedWordsNotFound";
					loaded = false;
				}
				else 
				{
					loaded = true;
				}
			}
			catch(VaultException ex1)
			{
				ex1.Handle(ex1, "");
				throw ex1;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodName);
			}
			finally
			{
				if(sqlData != null)
				{
					sqlData.Close();
				}
				sqlData	 = null;
				objAccessor = null;
			}
		}
		
		/// <summary>
		/// This method will check a string against the restricted words list collection.
		/// </summary>
		/// <param name = "inputString">1.string. String instance containing the text to be checked for restricted words</param>
		/// <returns>boolean indicating the restricted words existence</returns>
		public bool CheckString(string inputString)
		{
			string methodName			= null;
			Regex regex			= null;
			bool  restrictedWordFound = false;

			try
			{
				methodName =  "Checking if the restricted words list is loaded.";

				if (!loaded)
				{
					methodName =  "Loading restricted words list into the collection object.";
					LoadRestrictedWordsList();
				}

				if (Count > 0)
				{
					methodName =  "Iterating through the collection.";
					
					foreach (string sWord in List)
					{
						methodName =  "Checking for word match.";

						// Each word is escaped and matched literally between word boundaries.
						regex = new Regex
							(@"\b" + Regex.Escape(sWord) + @"\b", 
							 RegexOptions.IgnoreCase);
						// Stops at the first match; the result only says whether some restricted
						// word is present.
						if (regex.IsMatch(inputString,0))
						{
							restrictedWordFound = true;
							break;
						}
					}
				}
				return restrictedWordFound;
			}
			catch(VaultException ex1)
			{
				ex1.Handle(ex1, "");
				throw ex1;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"",methodName);
			}
		}

		/// <summary>
		/// This method will check a string against the restricted words list collection and 
		/// return the string with the restricted words HTML-bolded.
		/// </summary>
		/// <param name = "inputString">String instance containing the text to be checked for restricted words</param>
		/// <returns>String - string with restricted words bolded.</returns>
		public string CheckStringReturnHTML(string inputString)
		{

			string methodName			= null;
			Regex regex			= null;
			string  tempInputString = null;

			try
			{
				methodName =  "Checking if the restricted words list is loaded.";

				if (!loaded)
				{
					methodName =  "Loading restricted words list into the collection object.";
					LoadRestrictedWordsList();
				}
				
				methodName =  "Assigning the inputString value to a temporary variable.";
				tempInputString = inputString;

				if (Count > 0)
				{
					methodName =  "Iterating through the collection.";
					
					foreach (string sWord in List)
					{
						methodName =  "Checking for word match.";

						regex = new Regex
							(@"\b" + Regex.Escape(sWord) + @"\b", 
							 RegexOptions.IgnoreCase);
						// Each match is replaced by the lowercased list word in bold, not by the
						// matched text; a '$' in the word is doubled so it stays literal.
						tempInputString = regex.Replace(tempInputString,"<b>"+sWord.ToLower().Replace("$", "$$")+"</b>");
						
					}
				}

				// Unchanged input returns an empty string, so an empty result means no restricted
				// word was found.
				if(inputString.CompareTo(tempInputString) == 0)
					tempInputString = "";

				return tempInputString;
			}
			catch(VaultException ex1)
			{
				ex1.Handle(ex1, "");
				throw ex1;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"",methodName);
			}
		}
		#endregion
	}

}
