using System;
using System.Collections;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary> 
	/// VaultCollectionBase is a generic clase from which all collection classes 
	///	within the Vault.Toolkit will derive. 
	/// </summary>
	public abstract class VaultCollectionBase : CollectionBase, iMessageReporter, iVaultSortable, IComparer, iVaultPageable
	{

		#region private members

		/// <summary> Inner ArrayList Object </summary>
		protected ArrayList sortOptions;

		/// <summary> Parameters used to format the localized message. </summary>
		protected VaultHashtable messageParams;

		/// <summary> Key identifying the connection string in the configuration. </summary>
		protected string connectionStringKey = "";

		/// <summary> Current page being viewed. </summary>
		protected int currentPage = 1;

		/// <summary> Number of items displayed per page. </summary>
		protected int itemsPerPage = 10;

		/// <summary> Number of the last message. </summary>
		protected int messageNumber = 0;

		/// <summary> Text of the last message. </summary>
		protected string messageText = "";

		/// <summary> Resource key of the last message. </summary>
		protected string messageCode = "";

		#endregion
							  
		#region Constructor

		/// <summary>
		/// Class Constructor. 
		/// Makes sure that the inner array (sortOptions) is not null.
		/// </summary>
		public VaultCollectionBase() 
		{
			sortOptions = new ArrayList();
			messageParams = new VaultHashtable();
		}
		#endregion
	
		#region iVaultCollection Interface Implementation
	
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


		/// <summary>
		/// Gets the RecordObject item at the index specified.
		/// </summary>
		public virtual object this[int index] 
		{
			get 
			{
				string methodName = null;

				try 
				{
					methodName =  "calling the indexer to the VaultCollectionBase object";
					return List[index];
				}
				catch (Exception ex) 
				{
					throw new VaultException(ex, "", methodName);
				}
			}
		}

		#endregion

		#region iMessageReportInterface

	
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
				// The text is always built from the message code and parameters, not from the
				// messageText field.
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
				return  messageParams;
			}
		}
        #endregion

		#region iVaulsortableInterface

		/// <summary>
		/// This method allows the consumer to specify sort order by adding specific sorted properties.
		/// When this method is overridden (to allow case-specific sorting of the List),  
		/// it is important to insure that the ListChanged event 
		/// is only raised if the list does, in actual fact, get re-ordered.  There will be
		/// instances where the client may invoke sort, the properties specified are usually unique
		/// but in the case where this class is used as a 'container' class and simply unattached
		/// from its source, resorting the list unnecessarilly.
		/// 
		/// Invoke this method, passing the ListSortOption, PropertySortOption, or DelimitedSortOption enumeration
		/// value.  These values are strongly typed and can be found in the define file.  To 
		/// add a sort option, you must have a corresponding case in your Compare method.
		/// </summary>
		/// <param name="sortOption">The strongly typed enumeration value from the defined options found 
		/// in the class definition file.  By defult, it contains a list of ListSortOption, PropertySortOption
		/// and DelimitedSortOption.</param>
		/// <returns>Void</returns>
		public virtual void AddSort(System.Enum sortOption) 
		{
			string methodName="";

			try
			{			
				// Options are kept in the order added, so the first one added can act as the
				// primary key in Compare.
				sortOptions.Add(sortOption);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodName);
			}
		}
	
		/// <summary>
		/// This method clears all sort options added and should be used to clear
		/// the sort stack before adding new sort options.
		/// </summary>
		public virtual void ClearSort() 
		{
			string methodName="";

			try
			{	
				methodName =  "Clearing sort options";
				sortOptions.Clear();
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodName);
			}
		}

		/// <summary>
		/// Causes the inner array to get sorted using this collection's Compare method.
		/// </summary>
		public virtual void Sort() 
		{
			string methodName = "";

			try
			{
				methodName =  "Sorting the inner list";
				// Passes this collection as the comparer, so the order comes from the derived
				// Compare and the sort options added so far.
				InnerList.Sort(this);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodName);
			}
		}

		/// <summary>
		/// Causes the inner array to be reversed in order.
		/// </summary>
		public virtual void ReverseSort()
		{
			string methodName = "";

			try
			{
				methodName =  "Sorting the inner list in reverse order";
				// Reverses the current order only; call Sort first to get a descending sort.
				InnerList.Reverse();
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodName);
			}
		}

		/// <summary>
		/// Implements the IComparer method for comparing elements.
		/// </summary>
		public abstract int Compare(object x, object y);

		#endregion

		#region iVaultPageable Interface Implementation

		/// <summary>
		/// Gets/Sets the current page that is being viewed.  
		/// </summary>
		public virtual int CurrentPage
		{
			get
			{
				return currentPage;
			}
			set
			{
				currentPage = value; 

				// Clamps to the last page first; on an empty list or zero items per page
				// TotalPages is 0, so the next check lifts the value back to 1.
				if (currentPage > TotalPages)
					currentPage = TotalPages;

				// Runs after the upper clamp so the result is always at least 1, even when there
				// are no pages at all.
				if (currentPage < 1)
					currentPage = 1;
			}
		}

		/// <summary>
		/// Gets the total number of pages in the search results.
		/// </summary>
		public virtual int TotalPages
		{
			get
			{
				// Guards the division; zero items per page reports zero pages instead of dividing
				// by zero.
				if (itemsPerPage == 0) 
					return 0;
				else
					return (int) Math.Ceiling((double)Count/itemsPerPage);
			}
		}

		/// <summary>
		/// Gets/Sets the number of items to be displayed per page.
		/// </summary>
		public virtual int ItemsPerPage
		{
			get
			{
				return itemsPerPage;
			}
			set
			{
				itemsPerPage = value;
			}
		}

		/// <summary>
		/// This method returns a strongly typed enumerable (IENumerable) object containing 
		/// a page's worth of records using the current page and items per page properties.
		/// </summary>
		/// <param name="pageNumber"></param>
		/// <returns>A IEnumerable interface for iterating through the strongly typed collection.</returns>
		public virtual IEnumerable GetPage(int pageNumber)
		{
			string methodName = "";

			try
			{
				methodName = "Getting the objects on a page.";
				return GetPage(pageNumber, itemsPerPage);
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodName);
			}
		}

		/// <summary>
		/// This method returns a strongly typed enumerable (IENumerable) object containing 
		/// the records for the current page.
		/// </summary>
		/// <returns>A IEnumerable interface for iterating through the strongly typed collection.</returns>
		public virtual IEnumerable GetCurrentPage()
		{                                         
			string methodName = "";

			try
			{
				methodName = "Getting the objects on the current page.";
				return GetPage(currentPage, itemsPerPage);
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodName);
			}
		}

		/// <summary>
		/// This method returns a strongly typed enumerable (IENumerable) object containing 
		/// a page's worth of records using the current page and items per page properties.
		/// </summary>
		/// <param name="pageNumber"></param>
		/// <param name="itemsPerPage"></param>
		/// <returns>A IEnumerable interface for iterating through the strongly typed collection.</returns>
		public virtual IEnumerable GetPage(int pageNumber, int itemsPerPage)
		{
			ArrayList pageItems = null;
			string methodName = "";

			try
			{
				methodName = "Getting " + itemsPerPage + " objects for page " + pageNumber;

				// One-based start position, e.g. page 3 at 10 per page starts at item 21 and stops
				// at item 30.
				int start = ((pageNumber - 1)* itemsPerPage) + 1;
				int stop = (itemsPerPage * pageNumber);
				// Trims the last page to the items that exist; a page past the end leaves start
				// above stop, so the loop adds nothing and an empty list is returned.
				if (stop > Count) stop = Count;

				// The size passed here is only an initial capacity; the page may hold fewer items.
				pageItems = new ArrayList(itemsPerPage);
				for(int x=start-1;x<stop;x++)
				{
					// Goes through the virtual indexer, so a derived indexer decides what each
					// page item is.
					pageItems.Add(this[x]);
				}

				return pageItems;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodName);
			}
			finally
			{
				pageItems = null;
			}
		}

		#endregion

		#region Collection Class Specific Declarations

		/// <summary>
		/// This class defines common constant errors for custom sorting.
		/// These values are used in VaultCollectionBases that inherit this class.
		/// </summary>
		public class Messages
		{
			/// <summary>Notify user of the sort success. </summary>
			public const int Success = 0;
			/// <summary>Notify user the sort process failed. </summary>
			public const int OperationFailed = 1000;
			public const int NoRecordsFound = 1010;

			public const int InvalidFilter = 99;
			public const int InvalidData = 100;
			
			public const int CannotInsertDuplicate = 2000;
			public const int UserSuspended = 2001;
			
			public const int MultipleCustomerIDs = 3000;
			public const int InvalidCustomerID = 3001;
		}

		public class FilterOptions
		{
			public const int None = 0;

			private static Hashtable names;

			static FilterOptions()
			{
				names = new Hashtable();
			}

			public static Hashtable Names
			{
				get
				{
					return names;
				}
			}
			
			public static string GetName(int option)
			{
				// Unknown options give an empty string rather than an exception.
				if ( names.ContainsKey(option) )
				{
					return (string)names[option];
				}
				else
				{
					return "";
				}
			}

			public static string GetName(Type derivedType, int option)
			{
				try
				{
					object ret;
					// Calls a static GetName on the derived type by reflection; any failure,
					// including a missing method, falls back to the base name table.
					ret = derivedType.InvokeMember("GetName", System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] {option});

					return (string)ret;
				}
				catch
				{
					return VaultCollectionBase.FilterOptions.GetName(option);
				}
			}
		}

		#endregion
	}
}
