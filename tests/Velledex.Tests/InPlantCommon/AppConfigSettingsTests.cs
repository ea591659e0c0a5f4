using System;
using System.IO;
using Velledex.InPlant.Common.Configurations;
using Xunit;

namespace Velledex.Tests.InPlantCommon
{
    public class AppConfigSettingsTests : IDisposable
    {
        private readonly string _directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public AppConfigSettingsTests()
        {
            Directory.CreateDirectory(_directory);
        }

        public void Dispose()
        {
            Directory.Delete(_directory, true);
        }

        [Fact]
        public void ValueIsReadFromTheConfigFileWithVariablesExpanded()
        {
            var fileName = Path.Combine(_directory, "Dordanor.config");
            File.WriteAllText(fileName,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"UsersRepository\" value=\"%VELLEDEX_TEST_ROOT%/Users\" /><add key=\"Timeout\" value=\"5\" />" +
                "</appSettings></configuration>");
            Environment.SetEnvironmentVariable("VELLEDEX_TEST_ROOT", "/data");

            ISettings settings = new AppConfigSettings(fileName);

            Assert.Equal("/data/Users", settings.GetValue("UsersRepository"));
            Assert.Equal("5", settings.GetValue("Timeout"));
            Assert.Null(settings.GetValue("Missing"));
        }
    }
}
