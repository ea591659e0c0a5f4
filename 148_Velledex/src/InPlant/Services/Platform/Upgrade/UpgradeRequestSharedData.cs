/*
 * Serializable carriers for an upgrade topic: one holds the request inputs and the other holds the
 * outcome.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade
{
    using System;

    [Serializable]
    public class UpgradeTopicData
    {
        public string[] ContentsToInstall { get; set; }

        public string[] ContentsToUninstall { get; set; }

        public bool IsRegistered { get; set; }

        public string SyncHost { get; set; }

        public string WorkingFolder { get; set; }
    }

    [Serializable]
    public class UpgradeTopicResult
    {
        public string RegistrationFilePath { get; set; }

        /// <summary>
        /// Failures are reported as a flag plus message and type-name strings, not as an exception
        /// object.
        /// </summary>
        public bool HasException { get; set; }

        public string ExceptionMessage { get; set; }

        public string ExceptionTypeName { get; set; }
    }
}
