/*
 * Contract for a scratch store of install packages: reserve a package's full size, write it in
 * pieces by offset, or clear all packages.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    public interface ITemporaryRepository
    {
        #region Methods

        void Clear();

        void Reserve(string installPackageId, int length);

        void Write(string installPackageId, int offset, byte[] data);

        #endregion
    }
}
