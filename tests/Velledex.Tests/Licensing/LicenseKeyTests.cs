using System;
using Dordanor.License.Business;
using Dordanor.License.Entities;
using Xunit;

namespace Velledex.Tests.Licensing
{
    public class LicenseKeyTests
    {
        private static LicenseParts Parts(string serial = "A1B2C3D4E5F6", string appId = "APP0000001") =>
            new LicenseParts { SerialNumber = serial, AppId = appId, StartDate = new DateTime(2026, 3, 14), DurationDays = 365 };

        [Fact]
        public void GeneratedKeyGivesBackItsParts()
        {
            string key = LicenseKey.GenerateKey(Parts());

            LicenseParts data = LicenseKey.GetKeyData(key);

            Assert.Equal(30, key.Length);
            Assert.Equal("A1B2C3D4E5F6", data.SerialNumber);
            Assert.Equal("APP0000001", data.AppId);
            Assert.Equal(new DateTime(2026, 3, 14), data.StartDate);
            Assert.Equal(365, data.DurationDays);
        }

        [Fact]
        public void KeyOfWrongLengthIsRefused()
        {
            string key = LicenseKey.GenerateKey(Parts());

            Assert.Throws<Exception>(() => LicenseKey.GetKeyData(key.Substring(1)));
        }

        [Theory]
        [InlineData("SHORT", "APP0000001")]
        [InlineData("A1B2C3D4E5F6", "APP1")]
        public void PartsOfWrongLengthAreRefused(string serial, string appId)
        {
            Assert.Throws<Exception>(() => LicenseKey.GenerateKey(Parts(serial, appId)));
        }
    }
}
