using System;
using System.IO;
using Velledex.Dragon.Utility;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class SqliteTests
    {
        [Fact]
        public void EmptyNamesAreRefused()
        {
            Assert.Throws<ArgumentException>(() => SqliteConnection.Create(""));
            Assert.Throws<ArgumentException>(() => SqliteConnection.Create("", (object)1));
        }
    }
}
