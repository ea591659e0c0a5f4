using System;
using System.IO;
using Microsoft.Win32;
using Velledex.Dragon.Utility.Settings;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class SettingsTests
    {
        private static string XmlFile(string content)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void XmlSettingsReadAndWriteValuesInTheirFile()
        {
            var path = XmlFile("<settings><Upgrade><TempFolder>/tmp/up</TempFolder><Retries>3</Retries></Upgrade></settings>");
            var settings = new XmlSettings(path);
            SettingChangedEventArgs changed = null;
            settings.SettingChanged += (s, e) => changed = e;

            settings.WriteValue("Upgrade", "Enabled", SettingsValueKind.Boolean, true);

            Assert.Equal("/tmp/up", settings.ReadValue<string>("Upgrade", "TempFolder"));
            Assert.Equal(3, settings.ReadValue<int>("Upgrade", "Retries"));
            Assert.Equal("Enabled", changed.Key);
            var reread = new XmlSettings(path);
            Assert.True(reread.ReadValue<bool>("Upgrade", "Enabled"));
            Assert.Equal(new[] { "TempFolder", "Retries", "Enabled" }, reread.GetKeys("Upgrade"));
            File.Delete(path);
        }

        [Fact]
        public void XmlSettingsRefuseAFileWithAnotherRootOrRepeatedSections()
        {
            Assert.Throws<ArgumentException>(() => new XmlSettings(XmlFile("<config><A/></config>")));
            Assert.Throws<ArgumentException>(() => new XmlSettings(XmlFile("<settings><A/><A/></settings>")));
            Assert.Throws<ArgumentException>(() => new XmlSettings(XmlFile("<settings><A><k/><k/></A></settings>")));
        }

        [Fact]
        public void MissingValuesThrowUnlessADefaultIsGiven()
        {
            var settings = new MemorySettings();
            settings.WriteValue("S", "k", SettingsValueKind.Integer, 1);

            Assert.Throws<ArgumentException>(() => settings.ReadValue<int>("S", "missing"));
            Assert.Equal(7, settings.ReadValue("S", "missing", 7));
            Assert.Equal("x", settings.ReadValue("Nowhere", "k", "x"));
            Assert.Throws<ArgumentException>(() => settings.GetKeys("Nowhere"));
        }

        [Fact]
        public void ValuesMustMatchTheirKind()
        {
            var settings = new MemorySettings();
            settings.WriteValue("S", "flag", SettingsValueKind.String, "1");
            settings.WriteValue("S", "word", SettingsValueKind.String, "yes");

            Assert.True(settings.ReadValue<bool>("S", "flag"));
            Assert.Throws<ArgumentException>(() => settings.ReadValue<bool>("S", "word"));
            Assert.Throws<ArgumentException>(() => settings.ReadValue("S", "word", false));
            Assert.Throws<ArgumentException>(() => settings.WriteValue("S", "n", SettingsValueKind.Double, 1));
            Assert.Throws<NotSupportedException>(() => settings.ReadValue<long>("S", "flag"));
        }

        [Fact]
        public void RegistrySettingsReadAndWriteValuesUnderTheirKey()
        {
            var name = @"Software\VelledexTests\" + Guid.NewGuid().ToString("N");
            try
            {
                using (var settings = new RegistrySettings(@"HKEY_CURRENT_USER\" + name, true))
                {
                    settings.WriteValue("Ldt", "IncomingFolder", SettingsValueKind.String, "/tmp/in");
                    settings.WriteValue("Ldt", "Port", SettingsValueKind.Integer, 5000);

                    // Mono's registry keeps key names in lower case; Windows's compares them without case.
                    Assert.Equal("Ldt", Assert.Single(settings.GetSections()), true);
                    // A section that does not exist reads as missing, so the default is returned.
                    Assert.Equal("none", settings.ReadValue("Absent", "IncomingFolder", "none"));
                    // It has no keys, and deleting a value from it is ignored.
                    Assert.Empty(settings.GetKeys("Absent"));
                    settings.DeleteValue("Absent", "IncomingFolder");
                }

                using (var settings = new RegistrySettings(@"HKEY_CURRENT_USER\" + name))
                {
                    Assert.Equal("/tmp/in", settings.ReadValue<string>("Ldt", "IncomingFolder"));
                    Assert.Equal(5000, settings.ReadValue<int>("Ldt", "Port"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(name, false);
            }
        }
    }
}
