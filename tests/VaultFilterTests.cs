/*
 * Checks VaultFilter, which keeps a bit mask of set options with a value for each one.
 * Combinations map whole masks to procedure names, and Parameters map single bits to SQL
 * parameters. Tests add and remove options, ask for the procedure and parameter list that match
 * the current mask or a given name, and check the message left when nothing matches. Each lookup
 * is expected to start without the previous lookup's message.
 */
using System;
using System.Collections;
using System.Linq;
using Obvifen.PRIVAVEX.DataAccess;
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	/// <summary>A caller's filter options, one bit each.</summary>
	public class PersonFilterOptions : VaultCollectionBase.FilterOptions
	{
		/// <summary>
		/// Each single option is its own bit, so options combine with |.
		/// </summary>
		public const int LastName = 1;
		public const int City = 2;
		public const int Age = 4;
		/// <summary>
		/// Equals City | Age, one value that names two bits at once.
		/// </summary>
		public const int CityAndAge = 6;

		/// <summary>
		/// Hides the base GetName and returns null for any value it does not name.
		/// </summary>
		public static new string GetName(int option)
		{
			switch (option)
			{
				case LastName: return "LastName";
				case City: return "City";
				case Age: return "Age";
				case CityAndAge: return "CityAndAge";
				default: return null;
			}
		}
	}

	public class VaultFilterTests
	{
		/// <summary>
		/// Builds a filter with two combinations, LastName (1) and LastName | Age (5), and with
		/// parameters for LastName and Age only. City has neither a combination nor a parameter.
		/// </summary>
		private static VaultFilter PersonFilter()
		{
			VaultFilter filter = new VaultFilter(typeof(PersonFilterOptions));
			filter.Combinations.Add("GetPeopleByLastName", PersonFilterOptions.LastName);
			filter.Combinations.Add("GetPeopleByLastNameAndAge", PersonFilterOptions.LastName | PersonFilterOptions.Age);
			filter.Parameters.Add(PersonFilterOptions.LastName, "@LastName", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, 50);
			filter.Parameters.Add(PersonFilterOptions.Age, "@Age", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			return filter;
		}

		[Fact]
		public void AddAndRemoveKeepTheBitsAndValuesInStep()
		{
			VaultFilter filter = PersonFilter();
			filter.Add(PersonFilterOptions.LastName, "Smith");
			// Adding the same option again replaces its value and sets the update code instead of
			// adding a second entry.
			filter.Add(PersonFilterOptions.Age, 30);
			filter.Add(PersonFilterOptions.Age, 31);

			// 1 | 4 gives 5.
			Assert.Equal(5, filter.Options);
			Assert.True(filter.IsSet(PersonFilterOptions.Age));
			Assert.Equal(31, filter[PersonFilterOptions.Age]);
			Assert.Equal("Toolkit.VaultFilter.Add.ExistingFilterValueUpdateSuccessful", filter.MessageCode);

			// Removing a mask clears each of its bits. City was never set, so only LastName goes,
			// leaving 4.
			filter.Remove(PersonFilterOptions.LastName | PersonFilterOptions.City);
			Assert.Equal(PersonFilterOptions.Age, filter.Options);
			Assert.Null(filter[PersonFilterOptions.LastName]);
			// ToString lists the set options as name=value, or gives "<None>" when no option is
			// set.
			Assert.Equal("Age=31", filter.ToString());
			filter.Remove(PersonFilterOptions.Age);
			Assert.Equal("<None>", filter.ToString());
		}

		[Fact]
		public void CombinedOptionsAreRefused()
		{
			VaultFilter filter = PersonFilter();
			// 3 holds two bits, so it is refused with message number 100.
			filter.Add(3, "x");
			Assert.Equal(100, filter.MessageNumber);
			Assert.Equal("Toolkit.VaultFilter.Add.SpecifiedOptionNotValid", filter.MessageCode);
			Assert.Equal("Specified option '3' is not valid.  Only single filters can be added at a time.", filter.MessageText);

			filter = PersonFilter();
			// 6 also holds two bits but has a name, so it is refused under a different code and no
			// bit is set.
			filter.Add(PersonFilterOptions.CityAndAge, "x");
			Assert.Equal("Toolkit.VaultFilter.Add.EnumOptionFilterValueNotValid", filter.MessageCode);
			Assert.Equal(0, filter.Options);
		}

		[Fact]
		public void CurrentFilterGivesItsProcedureAndParametersHighestBitFirst()
		{
			VaultFilter filter = PersonFilter();
			filter.Add(PersonFilterOptions.LastName, "Smith");
			filter.Add(PersonFilterOptions.Age, 30);

			ArrayList parameters = new ArrayList();
			// Mask 5 matches the second combination. Its parameters come highest bit first, @Age
			// (4) then @LastName (1), carrying the values added and the data types from
			// Parameters.
			Assert.Equal("GetPeopleByLastNameAndAge", filter.GetProcedureParameters(ref parameters));
			Assert.Equal(new[] { "@Age", "@LastName" }, parameters.Cast<SqlAccessor.Parameter>().Select(p => p.Name));
			Assert.Equal(new object[] { 30, "Smith" }, parameters.Cast<SqlAccessor.Parameter>().Select(p => p.Value));
			Assert.Equal(SqlAccessor.DataTypes.Int, ((SqlAccessor.Parameter)parameters[0]).DataType);
		}

		[Fact]
		public void UnknownCombinationGivesNoProcedure()
		{
			VaultFilter filter = PersonFilter();
			filter.Add(PersonFilterOptions.Age, 30);

			ArrayList parameters = new ArrayList();
			// Mask 4 has no combination, so the lookup returns an empty name and sets message 100.
			Assert.Equal("", filter.GetProcedureParameters(ref parameters));
			Assert.Equal(100, filter.MessageNumber);
			Assert.Equal("Current filter value combination '4' is not a valid.", filter.MessageText);
		}

		[Fact]
		public void EachLookupStartsWithoutTheLastOnesMessage()
		{
			VaultFilter filter = PersonFilter();
			filter.Add(PersonFilterOptions.LastName, "Smith");
			ArrayList parameters = new ArrayList();
			// This failed name lookup leaves a message that the next lookup must not keep.
			filter.GetProcedureParameters("NoSuchProcedure", ref parameters);
			Assert.Equal("GetPeopleByLastName", filter.GetProcedureParameters(ref parameters));

			// Adding City makes the mask 3, which has no combination.
			filter.Add(PersonFilterOptions.City, "Springfield");
			filter.GetProcedureParameters(ref parameters);
			// A repeated failing lookup still reports only mask 3.
			Assert.Equal("", filter.GetProcedureParameters(ref parameters));
			Assert.Equal("Current filter value combination '3' is not a valid.", filter.MessageText);
		}

		[Fact]
		public void ProcedureByNameSendsMissingValuesAsNull()
		{
			VaultFilter filter = PersonFilter();
			ArrayList parameters = new ArrayList();
			// A lookup by name returns every parameter of that procedure, each sent as DBNull
			// because no values were added.
			filter.GetProcedureParameters("GetPeopleByLastNameAndAge", ref parameters);
			Assert.Equal(0, filter.MessageNumber);
			Assert.Equal(2, parameters.Count);
			Assert.All(parameters.Cast<SqlAccessor.Parameter>(), p => Assert.Equal(DBNull.Value, p.Value));

			filter.GetProcedureParameters("NoSuchProcedure", ref parameters);
			Assert.Equal(100, filter.MessageNumber);
			Assert.Equal("Name 'NoSuchProcedure' is not valid.", filter.MessageText);
		}

		[Fact]
		public void CombinationsAndParametersAreFoundAndRemoved()
		{
			VaultFilter filter = PersonFilter();
			// Lookups work by name, by mask and by filter bit, and return null once the entry has
			// been removed.
			Assert.Equal(5, filter.Combinations.FindByName("GetPeopleByLastNameAndAge").Option);
			Assert.Equal("GetPeopleByLastName", filter.Combinations.FindByOption(1).Name);
			Assert.Equal("@Age", filter.Parameters.FindByFilter(PersonFilterOptions.Age).Name);
			filter.Combinations.Remove("GetPeopleByLastName");
			filter.Parameters.Remove("@Age");
			Assert.Null(filter.Combinations.FindByOption(1));
			Assert.Null(filter.Parameters.FindByName("@Age"));
			Assert.Equal("Age", VaultCollectionBase.FilterOptions.GetName(typeof(PersonFilterOptions), 4));
			// A type that is not a filter options class gives an empty name.
			Assert.Equal("", VaultCollectionBase.FilterOptions.GetName(typeof(string), 4));
		}
	}
}
