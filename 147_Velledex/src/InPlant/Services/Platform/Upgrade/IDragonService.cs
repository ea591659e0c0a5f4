using System;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// Upgrade service interface.
    /// </summary>
    public interface IDragonService
    {
        /// <summary>
        /// Generates registration file from the underlying Upgrade mechanism to allow registration with the Upgrade Server.
        /// </summary>
        /// <param name="requestSpec">The specifier for the request.</param>
        /// <param name="progressReporter">The progress reporter for this Upgrade, which will callback incrementally to provide updated values of the completeness percentage.</param>
        /// <returns>The result of the request.</returns>
        UpgradeResult GenerateRegistrationFile(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null);

        /// <summary>
        /// Installs the contents.
        /// </summary>
        /// <param name="requestSpec">The specifier for the request.</param>
        /// <param name="progressReporter">The progress reporter for this Upgrade, which will callback incrementally to provide updated values of the completeness percentage.</param>
        /// <returns>The result of the request.</returns>
        UpgradeResult Install(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null);

        /// <summary>
        /// Updates the contents.
        /// </summary>
        /// <param name="requestSpec">The specifier for the request.</param>
        /// <param name="progressReporter">The progress reporter for this Upgrade, which will callback incrementally to provide updated values of the completeness percentage.</param>
        /// <returns>The result of the request.</returns>
        UpgradeResult Update(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null);

        /// <summary>
        /// Uninstall specific content.
        /// </summary>
        /// <param name="requestSpec">The specifier for the request.</param>
        /// <param name="progressReporter">The progress reporter for this Upgrade, which will callback incrementally to provide updated values of the completeness percentage.</param>
        /// <returns>The result of the request.</returns>
        UpgradeResult Uninstall(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null);

        /// <summary>
        /// Sync system time from server.
        /// </summary>
        /// <param name="requestSpec">The specifier for the request.</param>
        /// <param name="progressReporter">The progress reporter for this Upgrade, which will callback incrementally to provide updated values of the completeness percentage.</param>
        /// <returns>The result of the request.</returns>
        UpgradeResult SyncSystemTime(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null);
    }
}
