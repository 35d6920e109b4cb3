/*
 * Checks that ObscenityFilter loads its word list on first use, matches whole words in any case,
 * marks matches in bold HTML and logs load failures.
 */
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	public class ObscenityFilterTests
	{
		/// <summary>A filter whose word list stays empty.</summary>
		private class EmptyFilter : ObscenityFilter
		{
			/// <summary>
			/// Doing nothing here keeps the list empty without reading the database.
			/// </summary>
			public override void LoadRestrictedWordsList() { }
		}

		[Fact]
		public void CheckStringFindsListedWordsAsWholeWordsInAnyCase()
		{
			ObscenityFilter filter = new ObscenityFilter();
			Assert.False(filter.Loaded);
			Assert.True(filter.CheckString("Oh HECK, again"));
			Assert.True(filter.Loaded);
			// The loaded list is expected to hold two words, the ones bolded in the next test.
			Assert.Equal(2, filter.Count);
			// Listed words inside longer words do not count as matches.
			Assert.False(filter.CheckString("heckle and darning"));
			filter.Add("h*ck");
			// The asterisk is matched literally, not as a wildcard.
			Assert.False(filter.CheckString("tick ck"));
		}

		[Fact]
		public void CheckStringReturnHTMLBoldsEachListedWord()
		{
			ObscenityFilter filter = new ObscenityFilter();
			// Matches are written in the list's lower case, and text with no match gives an empty
			// string.
			Assert.Equal("Oh <b>heck</b>, <b>darn</b> it", filter.CheckStringReturnHTML("Oh HECK, Darn it"));
			Assert.Equal("", filter.CheckStringReturnHTML("all clean"));
			filter.Add("h*ck");
			Assert.Equal("what the <b>h*ck</b>", filter.CheckStringReturnHTML("what the h*ck"));
			Assert.Equal("", new EmptyFilter().CheckStringReturnHTML("Oh heck"));
		}

		[Fact]
		public void LoadFailureIsLoggedAsAHandledVaultException()
		{
			ObscenityFilter filter = new ObscenityFilter();
			filter.ConnectionStringKey = "NoSuchConnection";
			// A bad connection key makes loading throw an exception that is already logged and has
			// an error id. The list stays unloaded.
			VaultException ex = Assert.Throws<VaultException>(() => filter.CheckString("text"));
			Assert.True(ex.ExceptionHandled);
			Assert.True(ex.ExceptionID > 0);
			Assert.False(filter.Loaded);
		}
	}
}
