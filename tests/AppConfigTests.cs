/*
 * Checks AppConfig both through the example web application, queried in process through
 * ExampleHost, and directly: segment overrides, the message for an unknown variable, per-segment
 * caching of the variable list, reading appSettings and counting instances.
 */
using System;
using System.IO;
using Obvifen.PRIVAVEX.Vault.Toolkit.Example;
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	public class AppConfigTests
	{
		/// <summary>The example's web application, hosted in this process once for these tests.</summary>
		private static readonly Lazy<ExampleHost> web = new Lazy<ExampleHost>(() =>
			ExampleHost.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example")));

		[Fact]
		public void SegmentOverrideWinsOverTheProgramDefault()
		{
			Assert.Equal("Hello, Gold member", web.Value.Process("variable=Test.Greeting&segment=GOLD"));
			Assert.Equal("Hello", web.Value.Process("variable=Test.Greeting&segment=SILVER"));
			Assert.Equal("Hello", web.Value.Process("variable=Test.Greeting"));
		}

		[Fact]
		public void UnknownVariableGivesMessage25AndItsText()
		{
			Assert.Equal("25 Test.Unknown is not a valid program variable.", web.Value.Process("variable=Test.Unknown&segment=GOLD"));
		}

		[Fact]
		public void ListIsServedFromTheCacheForTheSameSegment()
		{
			Assert.Equal("first", web.Value.Process("variable=Test.Cached&segment=CACHED"));
			// After CACHED has been read once, the value is changed in the database through
			// ProgramInformation; CACHED still answers first from its cached list, while UNCACHED,
			// not read before, loads afresh and sees second.
			ProgramInformation info = new ProgramInformation();
			info.Load("Test.Cached");
			info.Value = "second";
			info.Save();

			Assert.Equal("first", web.Value.Process("variable=Test.Cached&segment=CACHED"));
			Assert.Equal("second", web.Value.Process("variable=Test.Cached&segment=UNCACHED"));
		}

		[Fact]
		public void ListThatExpiresAtOnceIsStillRead()
		{
			string example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example");
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "refresh-rate-0");
			Directory.CreateDirectory(Path.Combine(folder, "bin"));
			foreach (string file in Directory.GetFiles(Path.Combine(example, "bin")))
				File.Copy(file, Path.Combine(folder, "bin", Path.GetFileName(file)), true);
			// A second application is built in its own folder from the example's bin files and a
			// web.config with every value="10" turned into value="0", and is hosted beside the
			// shared one.
			File.WriteAllText(Path.Combine(folder, "web.config"), File.ReadAllText(Path.Combine(example, "web.config")).Replace("value=\"10\"", "value=\"0\""));

			Assert.Equal("Hello, Gold member", ExampleHost.Create(folder).Process("variable=Test.Greeting&segment=GOLD"));
		}

		[Fact]
		public void GetConfigElementReadsAppSettingsAndRefusesMissingKeys()
		{
			AppConfig config = AppConfig.GetInstance();
			Assert.Equal("Obvifen.PRIVAVEX.Vault.Toolkit", config.GetConfigElement("ResourcesAssembly_BusinessObjectMessages"));
			// A blank key and a missing key both throw a plain Exception, each with its own
			// message.
			Assert.Equal("The Key BlankSetting was empty in the configuration file", Assert.Throws<Exception>(() => config.GetConfigElement("BlankSetting")).Message);
			Assert.Equal("Could not retrieve key NoSuchSetting from web.config", Assert.Throws<Exception>(() => config.GetConfigElement("NoSuchSetting")).Message);
		}

		[Fact]
		public void EachInstanceIsCounted()
		{
			int before = AppConfig.InstanceCount;
			AppConfig.GetInstance();
			AppConfig.GetInstance();
			// At least two, not exactly two, so instances made elsewhere in the same process
			// between the two reads do not fail the test.
			Assert.True(AppConfig.InstanceCount >= before + 2);
		}
	}
}
