/*
 * Checks that the factory set last becomes the static current factory, and that resetting to
 * default clears it.
 */
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	public class FactoryTests
	{
		private class PersonFactory : Factory { }

		[Fact]
		public void CurrentFactoryIsTheLastSetUntilResetToDefault()
		{
			PersonFactory first = new PersonFactory(), second = new PersonFactory();
			// Called on one instance, but it sets the shared static current factory.
			first.SetCurrentFactory(second);
			Assert.Same(second, Factory.GetCurrentFactory());
			Assert.Same(second, Factory.CurrentFactory);

			// The reset leaves the current factory null.
			Factory.SetCurrentFactoryToDefault();
			Assert.Null(Factory.CurrentFactory);
		}
	}
}
