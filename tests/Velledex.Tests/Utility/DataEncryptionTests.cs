using System;
using Velledex.Dragon.Utility;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class DataEncryptionTests
    {
        [Fact]
        public void WithoutTheDevicesSystemLibraryNothingIsEncrypted()
        {
            // The key is completed from the handheld's serial number; where its system library is
            // missing the failure is logged and empty output returned, never the plain text.
            Assert.Equal(string.Empty, DataEncryption.EncryptString("secret"));
            Assert.Empty(DataEncryption.EncryptBytes(new byte[] { 1, 2, 3 }));
            Assert.Equal(string.Empty, DataEncryption.DecryptString("00FF"));
            Assert.Throws<ArgumentNullException>(() => DataEncryption.EncryptBytes(null));
        }
    }
}
