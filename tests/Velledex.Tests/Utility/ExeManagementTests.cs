using System;
using Velledex.Dragon.Utility;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class ExeManagementTests
    {
        [Fact]
        public void ExecuteWaitsForTheProgramAndReturnsItsExitCode()
        {
            Assert.Equal(3, ExeManagement.Execute("/bin/sh", "-c \"exit 3\""));
            Assert.Throws<ArgumentException>(() => ExeManagement.Execute("", "x"));
        }
    }
}
