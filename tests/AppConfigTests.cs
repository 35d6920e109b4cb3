using System;
using Xunit;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Tests
{
	public class AppConfigTests
	{
		[Fact]
		public void GetConfigElementReadsAppSettingsAndRefusesMissingKeys()
		{
			AppConfig config = AppConfig.GetInstance();
			Assert.Equal("Obvifen.PRIVAVEX.Vault.Toolkit", config.GetConfigElement("ResourcesAssembly_BusinessObjectMessages"));
			Assert.Equal("The Key BlankSetting was empty in the configuration file", Assert.Throws<Exception>(() => config.GetConfigElement("BlankSetting")).Message);
			Assert.Equal("Could not retrieve key NoSuchSetting from web.config", Assert.Throws<Exception>(() => config.GetConfigElement("NoSuchSetting")).Message);
		}

		[Fact]
		public void EachInstanceIsCounted()
		{
			int before = AppConfig.InstanceCount;
			AppConfig.GetInstance();
			AppConfig.GetInstance();
			Assert.True(AppConfig.InstanceCount >= before + 2);
		}
	}
}
