/*
 * Checks EnumHelper's lenient name parsing and its use of Description attributes on a small enum.
 */
using System.ComponentModel;
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	public class EnumHelperTests
	{
		public enum Shade
		{
			[Description("Light red")] Red,
			Blue
		}

		[Fact]
		public void OptimisticParseFindsTheNameOrGivesTheDefault()
		{
			Assert.Equal(Shade.Red, EnumHelper.OptimisticParse(typeof(Shade), "RED", true, Shade.Blue));
			// With case-insensitive matching turned off, "RED" does not match Red, so the default
			// is returned.
			Assert.Equal(Shade.Blue, EnumHelper.OptimisticParse(typeof(Shade), "RED", false, Shade.Blue));
			Assert.Equal(Shade.Red, EnumHelper.OptimisticParse(typeof(Shade), "Red", false, Shade.Blue));
			// A numeric string gives the default even though 0 is Red's value, so only names are
			// matched.
			Assert.Equal(Shade.Blue, EnumHelper.OptimisticParse(typeof(Shade), "0", true, Shade.Blue));
		}

		[Fact]
		public void DescriptionFromEnumGivesTheAttributeElseTheName()
		{
			Assert.Equal("Light red", EnumHelper.DescriptionFromEnum(Shade.Red));
			Assert.Equal("Blue", EnumHelper.DescriptionFromEnum(Shade.Blue));
		}
	}
}
