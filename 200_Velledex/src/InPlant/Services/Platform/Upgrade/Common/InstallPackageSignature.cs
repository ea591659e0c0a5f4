using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// The bytes that identify one instance of an install package.
    /// </summary>
    [Serializable]
    public class InstallPackageSignature
    {
        public InstallPackageSignature()
        {
        }

        public InstallPackageSignature(byte[] value)
        {
            Value = value;
        }

        public byte[] Value { get; set; }
    }
}
