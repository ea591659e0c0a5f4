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
            // missing the failure is logged and encrypting throws rather than returning empty output
            // as the ciphertext; decrypting returns empty output, never the plain text.
            Assert.Throws<DllNotFoundException>(() => DataEncryption.EncryptString("secret"));
            Assert.Throws<DllNotFoundException>(() => DataEncryption.EncryptBytes(new byte[] { 1, 2, 3 }));
            Assert.Equal(string.Empty, DataEncryption.DecryptString("00FF"));
            Assert.Throws<ArgumentNullException>(() => DataEncryption.EncryptBytes(null));
        }
    }
}
