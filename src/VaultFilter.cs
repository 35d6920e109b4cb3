namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using static Obvifen.PRIVAVEX.DataAccess.SqlAccessor;

	/// <summary>
	/// Tracks which single-bit filter options are set and their values, as a bit sum in 'filter'
	/// and a value per bit in 'filters'. The two must stay in step: Add and Remove change both
	/// together, and Clear resets both.
	/// </summary>
	public sealed class VaultFilter : VaultObjectBase 
	{
		/// <summary>
		/// used to name the static filter options enumeration and verify valid filter options.
		/// </summary>
		private Type filterOptionsType;
		/// <summary>
		/// Combined value of the currently set filter options.
		/// </summary>
		private int filter = 0;
		/// <summary>
		/// A hashtable used to hold the current filter values.
		/// </summary>
		private Hashtable filters;
		/// <summary>
		/// Collection of filter combinations that correspond to database procedures
		/// </summary>
		private FilterCombinations filterCombinations;
		/// <summary>
		/// Collection of parameters requried by database procedures
		/// </summary>
		private FilterParameters filterParameters;

		/// <summary>
		/// Creates a filter for the given filter options type, which must derive from VaultCollectionBase.FilterOptions.
		/// </summary>
		public VaultFilter(Type filterOptionsType)
		{
			// A null type fails here with a NullReferenceException, and a type equal to
			// FilterOptions itself is also rejected, because IsSubclassOf is false for the type
			// itself.
			if (!filterOptionsType.IsSubclassOf(typeof(VaultCollectionBase.FilterOptions)))
			{
				throw new ArgumentException("Type must derive from VaultCollectionBase.FilterOptions");
			}
			this.filterOptionsType = filterOptionsType;
			filters = new Hashtable();

			filterCombinations = new FilterCombinations();
			filterParameters = new FilterParameters();
			
			// Clear gives the same starting state Clear gives later, with no options set and a sum
			// of zero.
			Clear();
		}

		#region Properties
		/// <summary>
		/// returns the value currently set to an option
		/// </summary>
		public object this[object filter]
		{
			get
			{
				// The key is unboxed as int, so a boxed enum value or any non-int key throws
				// InvalidCastException instead of returning null.
				int i = (int)filter;
				if (filters.Contains(i))
				{
					return filters[i];
				}
				else
					return null;
			}
		}

		/// <summary>
		/// returns the value of the current option
		/// </summary>
		/// <remarks>
		/// this value is used when getting procedure names and parameters for anything collection related.
		/// </remarks>
		public int Options
		{
			get
			{
				return filter;
			}
		}

		/// <summary>
		/// Collection of filter combinations that correspond to database procedures.
		/// </summary>
		public FilterCombinations Combinations
		{
			get
			{
				return filterCombinations;
			}
		}

		/// <summary>
		/// Collection of parameters requried by database procedures.
		/// </summary>
		public FilterParameters Parameters
		{
			get
			{
				return filterParameters;
			}
		}
		#endregion

		#region CollectionManagement
		/// <summary>
		/// Clears the current option flag and associated values.
		/// </summary>
		public void Clear()
		{
			string action = "";
			try
			{
				action = "Clearing collection of filter values.";
				filters.Clear();
				action = "Resetting filter enumeration value.";
				filter = 0;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", action, true, false);
			}
		}
		#endregion

		#region Procedure/Parameters
		/// <summary>
		/// Gets the parameters for a procedure by name from the precomade list in 'filterCombinations'.
		/// </summary>
		public void GetProcedureParameters(string name, ref ArrayList parameters)
		{
			string action = "";
			try
			{
				// Both overloads reset the message state first.
				messageCode = "";
				messageParams.Clear();
				action = "Verifying combination is valid.";
				messageNumber = Messages.Success;
				FilterCombination combination = filterCombinations.FindByName(name);
				if (combination == null)
				{
					messageNumber = Messages.InvalidData;
					messageText = string.Format("Name '{0}' is not valid.", name);
					messageCode = "Toolkit.VaultFilter.GetProcedureParameters.NameNotValid";
					messageParams.Add("#m#Name#m#", name);
					return;
				}
				action = string.Format("Getting parameters for procedure '{0}'", name);
				// errOnNull is false, so options in the named combination that have no value set
				// are sent as DBNull instead of failing.
				GetParameters(ref parameters, combination, false);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", action, true, false);
			}
		}

		/// <summary>
		/// Gets the name and parameters for a procedure based on the current filter value.
		/// </summary>
		/// <returns>returns empty string on error.</returns>
		public string GetProcedureParameters(ref ArrayList parameters)
		{
			string action = "";
			try
			{
				messageCode = "";
				messageParams.Clear();
				messageNumber = Messages.Success;
				//make sure this enumeration is defined
				action = "Verifying combination is valid.";
				// The match is exact: the current set of options must equal one registered
				// combination. A subset or superset finds nothing.
				FilterCombination combination = filterCombinations.FindByOption(filter);
				if (combination == null)
				{
					messageNumber = Messages.InvalidData;
					messageText =  string.Format("Current filter value combination '{0}' is not a valid.", filter);
					messageCode = "Toolkit.VaultFilter.GetProcedureParameters.CurrentFilterValueCombinationNotValid";
					messageParams.Add("#m#Filter#m#", filter);
					return "";
				}
				action = string.Format("Getting parameters for procedure '{0}'", combination.Name);
				// errOnNull is true, so any option in the combination that has a parameter but no
				// value stops the call. The empty name returned below is the signal, and
				// parameters may already hold entries added before the failure.
				GetParameters(ref parameters, combination, true);
				// messageNumber was reset above, so only a failure in GetParameters makes this
				// return empty.
				if (messageNumber != Messages.Success)
				{
					return "";
				}
				return combination.Name;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", action, true, false);
			}
		}
		#endregion

		#region FilterValues
		/// <summary>
		/// This method allows subclasses to,essentially, add a value to the filter.
		/// </summary>
		public void Add(int option, Object filterValue)
		{
			string action = "";
			try
			{
				action	= "Validating only a single option is being set.";
				// GetName only accepts a defined member, so an undefined sum such as 3 is usually
				// caught here. The LargestOption check below also catches combined values that
				// happen to be defined members.
				string name = VaultCollectionBase.FilterOptions.GetName(filterOptionsType, option);
				if (name == null)
				{
					messageNumber = Messages.InvalidData;
					messageText = string.Format("Specified option '{0}' is not valid.  Only single filters can be added at a time.", option);
					messageCode = "Toolkit.VaultFilter.Add.SpecifiedOptionNotValid";
					messageParams.Add("#m#Option#m#", option);
					return;
				}
				// A single bit equals its own highest bit. For example 6 gives 4, which is not 6,
				// so 6 is rejected. Zero also gives 0 and passes this check.
				if (LargestOption(option) != option)
				{
					messageNumber = Messages.InvalidData;
					messageText = "enumOption cannot be a combined filter value.";
					messageCode = "Toolkit.VaultFilter.Add.EnumOptionFilterValueNotValid";
					return;
				}
				
				action = "Checking if filter value is currently set.";
				// When the option is already set, only its value is replaced and the bit sum is
				// left alone, so 'filter' never counts a bit twice.
				if (filters.Contains(option))
				{
					action = "Changing existing filter value.";
					filters[option] = filterValue;
					messageText = "Existing filter value updated.";
					messageCode = "Toolkit.VaultFilter.Add.ExistingFilterValueUpdateSuccessful";
				}
				else
				{
					action = "Adding filter value.";
					filters.Add(option, filterValue);
					action = "Appending specified filter option.";
					// Adding instead of OR-ing is correct here only because the bit is known to be
					// absent. Both checks above must run first.
					filter+=option;
					messageText = "New filter value added.";
					messageCode = "Toolkit.VaultFilter.Add.NewFilterValueAddSuccessful";
				}
			
				// Messages are set to success only here. The early returns above leave
				// messageNumber at 100.
				messageNumber = Messages.Success;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", action, true, false);
			}
		}

		/// <summary>
		/// Removes a filter option from the filter list.
		/// </summary>
		public void Remove(int options)
		{
			// Accepts a combined value and removes each bit separately. Bits that are not set are
			// skipped silently, so removing an unset option is not an error.
			string action = "";
			try
			{
				action = "Intializing variables.";
				int newFilter = filter;
				int opts = options;
				//remove the largest 
				while (opts > 0)
				{
					action = string.Format("Finding the largest remaining option for '{0}'.", opts);
					// Bits are taken from highest to lowest. For example 5 is handled as 4, then
					// 1. A value of 0 or less skips the loop, and only the message is updated.
					int option = LargestOption(opts);
					//Do work with a single option..
					if (filters.Contains(option))
					{
						action = string.Format("Finding the name of the next filter option {0}.", option);
						// The name is only used in the action text. An undefined bit is still
						// removed.
						string name = VaultCollectionBase.FilterOptions.GetName(filterOptionsType, option);
						if (name == null) //we should never get a filterValue we can't find
						{
							name = option.ToString();
						}
						action = string.Format("Removing '{0}' filter value.", name);
						filters.Remove(option);
						// The work goes on in a copy and is written back after the loop, so an
						// exception part way leaves 'filter' unchanged even though 'filters' may
						// already have lost some entries.
						newFilter -= option;
					}
					// take off the specified bit
					opts -= option;
				}

				action = "Setting new filter option.";
				filter = newFilter;
				messageNumber = Messages.Success;
				messageText = "specified filters removed successfully.";
				messageCode = "Toolkit.VaultFilter.Remove.SpecifiedFilterRemoveSuccessful";
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", action, true, false);
			}
		}

		/// <summary>
		/// Checks whether a value is set for the specified filter option.
		/// </summary>
		/// <param name="filter">the filter option to check</param>
		/// <returns>true if a value is set for the option</returns>
		public bool IsSet(int filter)
		{
			string action = "";
			try
			{
				action = "Checking if option is in value collection.";
				return filters.Contains(filter);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", action, true, false);
			}
		}

		/// <summary>
		/// Returns a formatted string representing all included flags and associated values.
		/// </summary>
		public override string ToString()
		{
			string result = "";
			try
			{
				// This short cut relies on the filter-is-zero rule meaning no entries. It also
				// hides an option 0 that was added, because adding 0 leaves the sum at zero.
				if (filter == 0)
					return "<None>";

				// The keys are copied before lookup. Hashtable order is not defined, so the order
				// of pairs in the output is not stable.
				ArrayList keys = new ArrayList(filters.Keys);
				for (int i = 0; i < keys.Count; i++)
				{
					int k = (int)keys[i];
					object o = filters[k];
					string filterName = VaultCollectionBase.FilterOptions.GetName(filterOptionsType, k);
					result += filterName + "=" + o + ", ";
				}
				if (result.Length > 2)
					result = result.Substring(0, result.Length - 2);
			}
			catch 
			{ 
				try
				{
					// If formatting fails, this falls back to the raw bit sum.
					result = Options.ToString();
				}
				catch
				{
					result = "<Unknown>";
				}
			}
			return result;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// returns the largest filter included in the supplied options value.
		/// </summary>
		/// <remarks>
		/// This function is used to parse several included values.
		/// </remarks>
		private int LargestOption(int options)
		{
			string action = "";
			try
			{
				int bit = 1;
				action = string.Format("Finding largest bit value contained in '{0}'.", options);
				while (bit <= options)
				{
					bit *= 2;
				}
				return bit/2;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", action, true, false);
			}
		}

		/// <summary>
		/// Retrieves the parameter data for a copmination 
		/// </summary>
		/// <param name="parameters">a collection which will be used to pass data to the database</param>
		/// <param name="combo">the combination to lookup and get the parameters for</param>
		/// <param name="errOnNull">informs the filter how to handle null values</param>
		private void GetParameters(ref ArrayList parameters, FilterCombination combo, bool errOnNull)
		{
			string action = "";
			try
			{
				// The combination's bits are walked from highest to lowest, so parameters are
				// added in that order.
				int opts = combo.Option;
				while (opts > 0)
				{
					action = string.Format("Finding the largest remaining option for '{0}'.", opts);
					int option = LargestOption(opts);
					// The bit is taken off before the checks below, so 'continue' still moves
					// forward and the loop cannot repeat a bit.
					opts -= option;
					action = string.Format("Finding the name of the next filter option {0}.", option);
					string optionName = VaultCollectionBase.FilterOptions.GetName(filterOptionsType, option);
					if (optionName == null) //we should never get a filterValue we can't find
					{
						messageNumber = Messages.InvalidData;
						messageText = string.Format("filter includes an undefined flag value '{0}'.", option);
						messageCode = "Toolkit.VaultFilter.GetParameters.FilterFlagValueNotValid";
						messageParams.Add("#m#NextOption#m#", option);
						return;
					}
					
					action = string.Format("Finding Parameter for next included option '{0}'.", optionName);
					FilterParameter optionParam = filterParameters.FindByFilter(option);
					// Bits with no registered parameter add nothing to the parameter list.
					if (optionParam == null) //a match isn't always needed
						continue;

					object obj = null;
					if (filters.ContainsKey(option))
					{
						// This goes through the indexer, which reads back the same value from
						// 'filters'.
						obj = this[option];
					}
					else
					{
						if (errOnNull)
						{
							messageNumber = Messages.InvalidData;
							messageText = string.Format("Parameter '{0}' value not specified", optionName);
							messageCode = "Toolkit.VaultFilter.GetParameters.ParameterValueNotSpecified";
							messageParams.Add("#m#OptName#m#", optionName);
							return;
						}
						// A missing value is only allowed when the caller accepts nulls. The
						// parameter is then still sent, with DBNull.
						obj = System.DBNull.Value;
					}
					action = string.Format("Adding Parameter for '{0}' filter value.", optionName);
					parameters.Add(new Obvifen.PRIVAVEX.DataAccess.SqlAccessor.Parameter(optionParam.Name, optionParam.DataType, optionParam.Direction, obj, optionParam.Size));
				}
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", action, true, false);
			}
		}
		#endregion
		
		#region Workers
		/// <summary>
		/// worker class for list of filter combinations
		/// </summary>
		public class FilterCombination
		{
			private string name = "";
			private int option = 0;
			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="name">procedure name</param>
			/// <param name="option">associated filter values</param>
			public FilterCombination(string name, int option)
			{
				this.name = name;
				this.option = option;
			}

			/// <summary>
			/// Gets or sets the name of the stored procedure
			/// </summary>
			public string Name
			{
				get {return name;}
				set {name=value;}
			}
			/// <summary>
			/// Gets or sets the filter value.
			/// </summary>
			public int Option
			{
				get {return option;}
				set {option = value;}
			}
		}

		/// <summary>
		/// Collection of filter combinations
		/// </summary>
		public class FilterCombinations : CollectionBase
		{
			/// <summary>
			/// Gets the item at the specified index. Used in combination with count to iterate the items in the collection.
			/// </summary>
			/// <returns><see cref="FilterCombination"/></returns>
			public FilterCombination this[int index]
			{
				get
				{
					string action = "";
					try
					{
						action = "calling the indexer to the CollectionBase object";
						return ((FilterCombination)(List[index]));
					}
					catch(Exception ex)
					{
						throw new VaultException(ex, "", action, true, false);
					}
				}
			}
			/// <summary>
			/// Adds a new FilterCombination object to the collection.
			/// </summary>
			/// <param name="filter">FilterCombination object to add.</param>
			public void Add(FilterCombination filter)
			{
				string action = "";
				try
				{
					//redundancy checks
					action = "Adding a filter to the collection.";
					// The duplicate check is by option only, so two combinations may share a name,
					// and FindByName returns the earlier one.
					if(FindByOption(filter.Option) != null)
					{
						throw new ArgumentException("Duplicate Combinations are not valid.");
					}
					InnerList.Add(filter);
				}
				catch(VaultException vaultEx){vaultEx.Handle(vaultEx, "");throw vaultEx;}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}
			/// <summary>
			/// Adds a new FilterCombination object to the collection.
			/// </summary>
			/// <param name="name"><see cref="FilterCombination.Name"/></param>
			/// <param name="option"><see cref="FilterCombination.Option"/></param>
			public void Add(string name, int option)
			{
				string action = "";
				try
				{
					action = "Creating FilterCombination to add.";
					FilterCombination filter = new FilterCombination(name, option);
					action = "Adding new filter to the collection.";
					Add(filter);
				}
				catch(VaultException vaultEx){vaultEx.Handle(vaultEx, "");throw vaultEx;}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}
			/// <summary>
			/// finds and removes a FilterCombination by name.
			/// </summary>
			/// <param name="name">the name of the FilterCombination to remove</param>
			public void Remove(string name)
			{
				string action = "";
				try
				{
					// Removes only the first item with that name. A name that is not found does
					// nothing.
					for (int i = 0; i < Count; i++)
					{
						action = "Comparing name of item with name parameter";
						if (this[i].Name == name)
						{
							action = "Removing item by index.";
							InnerList.RemoveAt(i);
							return;
						}
					}
				}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}
			/// <summary>
			/// locates and returns a FilterCombination by name
			/// </summary>
			/// <param name="name">the name of the desired FilterCombination</param>
			/// <returns>FilterCombination object or null</returns>
			public FilterCombination FindByName(string name)
			{
				string action = "";
				try
				{
					action = "searching for the FilterCombination.";
					foreach (FilterCombination fltr in this)
					{
						if (fltr.Name == name)
						{
							return fltr;
						}
					}
					return null;
				}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}

			/// <summary>
			/// locates and returns a FilterCombination by option value.
			/// </summary>
			/// <param name="option">
			/// An integer value or combination of integer values aquired by combining 
			/// <see cref="VaultCollectionBase.FilterOptions"/> values
			/// </param>
			/// <returns>FilterCombination object or null</returns>
			public FilterCombination FindByOption(int option)
			{
				string action = "";
				try
				{
					action = "searching for the FilterCombination.";
					foreach (FilterCombination fltr in this)
					{
						if (fltr.Option == option)
						{
							return fltr;
						}
					}
					return null;
				}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}
		}

		/// <summary>
		/// Worker class for list of filter parameters.
		/// </summary>
		public class FilterParameter
		{
			private int filter = 0;

			private string paramName = "";
			private DataTypes dataType;
			private ParamDirections paramDirection;
			private int size = 0;
			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="filter"><see cref="Filter"/></param>
			/// <param name="paramName"><see cref="Name"/></param>
			/// <param name="dataType"><see cref="DataType"/></param>
			/// <param name="paramDirection"><see cref="Direction"/></param>
			/// <param name="size"><see cref="Size"/></param>
			public FilterParameter(int filter, string paramName, DataTypes dataType, ParamDirections paramDirection, int size)
			{
				this.filter = filter;
				this.paramName = paramName;
				this.dataType = dataType;
				this.paramDirection = paramDirection;
				this.size = size;
			}
			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="filter"><see cref="Filter"/></param>
			/// <param name="paramName"><see cref="Name"/></param>
			/// <param name="dataType"><see cref="DataType"/></param>
			/// <param name="paramDirection"><see cref="Direction"/></param>
			/// <param name="size"><see cref="Size"/></param>
			/// <remarks>convenience constructor</remarks>
			public FilterParameter(object filter, string paramName, DataTypes dataType, ParamDirections paramDirection, int size)
			{
				// Unboxes to int, so an enum value whose underlying type is not int throws
				// InvalidCastException.
				this.filter = (int)filter;
				this.paramName = paramName;
				this.dataType = dataType;
				this.paramDirection = paramDirection;
				this.size = size;
			}

			/// <summary>
			/// gets or sets the parameter filter value
			/// </summary>
			public int Filter
			{
				get {return filter;}
				set {filter=value;}
			}
			/// <summary>
			/// gets or sets the parameters vault name
			/// </summary>
			public string Name
			{
				get {return paramName;}
				set {paramName=value;}
			}
			/// <summary>
			/// gets or sets the parameters data type
			/// </summary>
			public DataTypes DataType
			{
				get {return dataType;}
				set {dataType=value;}
			}
			/// <summary>
			/// gets or sets the parameters direction (i.e input, output, return)
			/// </summary>
			public ParamDirections Direction
			{
				get {return paramDirection;}
				set {paramDirection=value;}
			}
			/// <summary>
			/// gets or sets the parameter size
			/// </summary>
			public int Size
			{
				get {return size;}
				set {size=value;}
			}
		}

		/// <summary>
		/// Collection of filter parameters.
		/// </summary>
		public class FilterParameters : CollectionBase
		{
			/// <summary>
			/// Gets the item at the specified index. Used in combination with count to iterate the items in the collection.
			/// </summary>
			/// <returns><see cref="FilterParameter"/></returns>
			public FilterParameter this[int index]
			{
				get
				{
					string action = null;
					try
					{
						action = "calling the indexer to the CollectionBase object";
						return ((FilterParameter)(List[index]));
					}
					catch(Exception ex)
					{
						throw new VaultException(ex, "", action, true, false);
					}
				}
			}
			/// <summary>
			/// Adds a new FilterParameter object to the collection.
			/// </summary>
			/// <param name="param">FilterParameter object to add.</param>
			public void Add(FilterParameter param)
			{
				string action = "";
				try
				{
					//redundancy checks
					action = "Adding a parameter to the collection.";
					if(FindByFilter(param.Filter) != null)
					{
						throw new ArgumentException("Duplicate Parameters are not valid.");
					}
					InnerList.Add(param);
				}
				catch(VaultException vaultEx){vaultEx.Handle(vaultEx, "");throw vaultEx;}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}

			/// <summary>
			/// Creates a new FilterParameter object from the given values and adds it to the collection.
			/// </summary>
			public void Add(object filter, string paramName, DataTypes dataType, ParamDirections paramDirection, int size)
			{
				string action = "";
				try
				{
					action = "Creating FilterCombination to add.";
					FilterParameter param = new FilterParameter(filter, paramName, dataType, paramDirection, size);
					action = "Adding new parameter to the collection.";
					Add(param);
				}
				catch(VaultException vaultEx){vaultEx.Handle(vaultEx, "");throw vaultEx;}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}

			/// <summary>
			/// finds and removes a FilterParameter by name.
			/// </summary>
			/// <param name="name">the name of the FilterParameter to remove</param>
			public void Remove(string name)
			{
				string action = "";
				try
				{
					for (int i = 0; i < Count; i++)
					{
						action = "Comparing name of item with name parameter";
						if (this[i].Name == name)
						{
							action = "Removing item by index.";
							InnerList.RemoveAt(i);
							return;
						}
					}
				}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}

			/// <summary>
			/// locates and returns a FilterParameter by name
			/// </summary>
			/// <param name="name">the name of the desired FilterParameter</param>
			/// <returns>FilterParameter object or null</returns>
			public FilterParameter FindByName(string name)
			{
				string action = "";
				try
				{
					action = "searching for the FilterParameter.";
					foreach (FilterParameter param in this)
					{
						if (param.Name == name)
						{
							return param;
						}
					}
					return null;
				}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}

			/// <summary>
			/// locates and returns a FilterParameter by filter value
			/// </summary>
			/// <param name="filter">the filter value of the desired FilterParameter</param>
			/// <returns>FilterParameter object or null</returns>
			public FilterParameter FindByFilter(int filter)
			{
				string action = "";
				try
				{
					action = "searching for the FilterParameter.";
					foreach (FilterParameter param in this)
					{
						if (param.Filter == filter)
						{
							return param;
						}
					}
					return null;
				}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", action, true, false);
				}
			}
		}
		#endregion
	}
}
