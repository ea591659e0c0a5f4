/*
 * Plain data holder for the progress of an install on one platform: the identifiers, completion
 * percentages and states of two tracked operations, plus a disconnect flag, an overall state and a
 * restart flag.
 */
using System;

using Velledex.InPlant.Common.Status.Fred;

namespace UpgradeStudio.Model
{
    public class InstallProgressResult
    {
        public string PlatformId { get; set; }
        public string NotifyTrexInstallationId { get; set; }
        public string ContentRegistrationId { get; set; }
        public double InstallCompletionPercentage { get; set; }
        public double RegisterCompletionPercentage { get; set; }
        public OperationState NotifyTrexInstallationState { get; set; }
        public OperationState ContentRegistrationState { get; set; }
        public Boolean HasBeenDisconnected { get; set; }
        /// <summary>
        /// Overall state, kept separate from the two per-operation states above.
        /// </summary>
        public OperationState State { get; set; }
        public Boolean NeedsRestart { get; set; }
    }
}
