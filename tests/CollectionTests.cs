/*
 * Exercises the paging, sorting and message text that collections inherit from
 * VaultCollectionBase. The toolkit's ObscenityFilter serves as a plain word list, and a small
 * PersonCollection supplies its own comparer. Paging tests fill a filter with numbered words so
 * the contents of each page can be predicted. Sort tests add options in order and read the names
 * back. Message tests set a code and its parameters, then read the resolved text.
 */
using System;
using System.Collections;
using System.Linq;
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	/// <summary>A caller's collection with sort options of its own.</summary>
	public class PersonCollection : VaultCollectionBase
	{
		/// <summary>
		/// The order in which these are passed to AddSort decides which comparison breaks ties.
		/// </summary>
		public enum SortOptions { Name, Age }

		public class Person
		{
			public string Name;
			public int Age;
		}

		public void Add(string name, int age)
		{
			List.Add(new Person { Name = name, Age = age });
		}

		/// <summary>
		/// Sets the message code and, when key is non-null, adds a placeholder with its
		/// substitution value, so tests can drive MessageText directly.
		/// </summary>
		public void Report(string code, string key, object value)
		{
			messageCode = code;
			if (key != null) messageParams.Add(key, value);
		}

		/// <summary>
		/// Compares by each sort option in the order it was added and returns the first non-zero
		/// result. For example, with Age then Name, Al (30) and Bo (30) tie on age and are ordered
		/// by name. Returns 0 when no option is set.
		/// </summary>
		public override int Compare(object x, object y)
		{
			Person a = (Person)x, b = (Person)y;
			foreach (SortOptions option in sortOptions)
			{
				int result = option == SortOptions.Name ? string.CompareOrdinal(a.Name, b.Name) : a.Age.CompareTo(b.Age);
				if (result != 0) return result;
			}
			return 0;
		}

		/// <summary>
		/// Reads names in the list's current order, so a sort result can be checked as one array.
		/// </summary>
		public string[] Names()
		{
			return InnerList.Cast<Person>().Select(p => p.Name).ToArray();
		}
	}

	public class CollectionTests
	{
		private static ObscenityFilter Words(int count)
		{
			ObscenityFilter filter = new ObscenityFilter();
			// Adds word1 to wordN in order, so the zero-based item i is "word" + (i + 1).
			for (int i = 1; i <= count; i++) filter.Add("word" + i);
			return filter;
		}

		[Fact]
		public void PagesHoldTheirItemsAndTheLastPageIsShort()
		{
			ObscenityFilter filter = Words(25);
			filter.ItemsPerPage = 10;

			// 25 items at 10 per page make pages of 10, 10 and 5 items.
			Assert.Equal(3, filter.TotalPages);
			Assert.Equal(new[] { "word21", "word22", "word23", "word24", "word25" }, filter.GetPage(3).Cast<string>());
			// The two-argument overload pages by its own size: page 2 at size 3 holds items 4 to
			// 6.
			Assert.Equal(new[] { "word4", "word5", "word6" }, filter.GetPage(2, 3).Cast<string>());
			Assert.Empty(filter.GetPage(4).Cast<string>());
			filter.CurrentPage = 2;
			Assert.Equal("word11", filter.GetCurrentPage().Cast<string>().First());
			// The indexer is zero-based over the whole list, so index 10 is the first item of page
			// 2.
			Assert.Equal("word11", filter[10]);
		}

		[Fact]
		public void CurrentPageIsClampedToThePagesThatExist()
		{
			ObscenityFilter filter = Words(25);
			filter.ItemsPerPage = 10;
			filter.CurrentPage = 9;
			Assert.Equal(3, filter.CurrentPage);
			// A value above the last page clamps to that page, and a value below 1 clamps to 1.
			filter.CurrentPage = 0;
			Assert.Equal(1, filter.CurrentPage);

			ObscenityFilter empty = new ObscenityFilter();
			empty.CurrentPage = 5;
			// An empty collection still reports page 1, while a page size of zero gives no pages
			// at all.
			Assert.Equal(1, empty.CurrentPage);
			empty.ItemsPerPage = 0;
			Assert.Equal(0, empty.TotalPages);
		}

		[Fact]
		public void SortFollowsTheSortOptionsInOrderAdded()
		{
			PersonCollection people = new PersonCollection();
			people.Add("Cy", 40);
			people.Add("Al", 30);
			people.Add("Bo", 30);

			people.AddSort(PersonCollection.SortOptions.Age);
			people.AddSort(PersonCollection.SortOptions.Name);
			people.Sort();
			Assert.Equal(new[] { "Al", "Bo", "Cy" }, people.Names());

			people.ReverseSort();
			Assert.Equal(new[] { "Cy", "Bo", "Al" }, people.Names());

			people.ClearSort();
			people.AddSort(PersonCollection.SortOptions.Age);
			// Only age is compared here, so the test checks just the two ends and not the order of
			// the two people aged 30.
			people.Sort();
			Assert.Equal(30, ((PersonCollection.Person)people[0]).Age);
			Assert.Equal("Cy", people.Names()[2]);
		}

		[Fact]
		public void CollectionsWithoutSortingRefuseToSort()
		{
			ObscenityFilter filter = Words(2);
			// A collection that does not override Compare cannot sort and throws instead.
			Assert.Throws<VaultException>(() => filter.Sort());
		}

		[Fact]
		public void MessageTextIsTheResourceTextForTheCode()
		{
			PersonCollection people = new PersonCollection();
			// With no code set, the default text is returned.
			Assert.Equal("No message is defined for this outcome.", people.MessageText);

			people.Report("Toolkit.AppConfig.GetProgramVariable.ProgramVariableNotValid", "#m#VariableName#m#", "Color");
			// The placeholder key in the resource text is replaced by the value given with it.
			Assert.Equal("Color is not a valid program variable.", people.MessageText);

			people.Report("Toolkit.NoSuchMessage", null, null);
			Assert.Throws<VaultException>(() => people.MessageText);

			// A fresh collection holds no parameter from the earlier Report. The test expects that
			// reading this code's text without parameters throws.
			people = new PersonCollection();
			people.Report("Toolkit.VaultFilter.GetProcedureParameters.NameNotValid", null, null);
			Assert.Throws<VaultException>(() => people.MessageText);
		}
	}
}
