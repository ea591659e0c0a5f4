using System;
using System.IO;
using System.Linq;
using Velledex.InPlant.Common.Crypthograpy.SystemSecurity;
using Velledex.InPlant.Common.UserManager;
using Xunit;

namespace Velledex.Tests.InPlantCommon
{
    public class FileUserManagerTests : IDisposable
    {
        private readonly string _directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public FileUserManagerTests()
        {
            Directory.CreateDirectory(_directory);
        }

        public void Dispose()
        {
            Directory.Delete(_directory, true);
        }

        [Fact]
        public void SavedCredentialIsReadBackForTheCurrentUser()
        {
            IUserManager userManager = new FileUserManager(_directory);

            userManager.SaveCredential(new DordanorCredential("field.engineer", SecureStringCrypthograpy.ToSecureString("s3cret!")));
            DordanorCredential credential = new FileUserManager(_directory).GetCredential();

            Assert.Equal("field.engineer", credential.Username);
            Assert.Equal("s3cret!", new System.Net.NetworkCredential(string.Empty, credential.Password).Password);
            Assert.DoesNotContain("s3cret!", File.ReadAllText(Directory.GetFiles(_directory)[0]));
        }

        [Fact]
        public void CredentialsOfOtherUsersAreKeptApartAndUnknownUsersGiveNull()
        {
            var userManager = new FileUserManager(_directory);
            userManager.SaveCredential(new DordanorCredential("first", SecureStringCrypthograpy.ToSecureString("one")), "winuser1");
            userManager.SaveCredential(new DordanorCredential("second", SecureStringCrypthograpy.ToSecureString("two")), "winuser2");

            var all = userManager.GetAllCredentials();

            Assert.Equal(new[] { "first", "second" }, all.Select(c => c.Username).OrderBy(name => name));
            Assert.Equal("second", userManager.GetCredential(Environment.UserDomainName + "#%winuser2").Username);
            Assert.Null(userManager.GetCredential(Environment.UserDomainName + "#%nobody"));
        }

        [Fact]
        public void CredentialSavedForANamedUserIsReadBackByThatName()
        {
            var userManager = new FileUserManager(_directory);
            userManager.SaveCredential(new DordanorCredential("first", SecureStringCrypthograpy.ToSecureString("one")), "winuser1");

            Assert.Equal("first", userManager.GetCredential("winuser1").Username);
        }
    }
}
