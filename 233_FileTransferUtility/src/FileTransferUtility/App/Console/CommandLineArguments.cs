/*
 * Describes the options the CmdLine library fills from the process command line. There is one
 * positional dataset identifier, named options for platform and destination, and switch flags that
 * change how Program runs. None of them is required. After parsing, Program reads every property
 * here except Help.
 */
namespace FileTransferUtility.App.Console
{
    using CmdLine;

    [CommandLineArguments(
        Program = "Usage: > FileTransferUtility.App.Console.exe",
        Title = "File Transfer Utility. Console version",
        Description = "Utility allows to transfers different files from Trex Unit to PC")]
    public class CommandLineArguments
    {
        #region Public Properties

        /// <summary>
        /// Positional argument at index 1. When it is absent it stays null and is passed unchanged
        /// to the profile lookup in Program.GetWorkflow.
        /// </summary>
        [CommandLineParameter(
             Name = "datasetId",
             ParameterIndex = 1,
             Required = false,
             Description = "The data-set identifier")]
        public string DatasetId { get; set; }

        /// <summary>
        /// When this is empty or whitespace, Program uses the first platform the service reports
        /// instead of failing.
        /// </summary>
        [CommandLineParameter(
            Name = "PlatformId",
            Command = "p",
            Required = false,
            Value = null,
            Description = "Trex unit id")]
        public string PlatformId { get; set; }

        /// <summary>
        /// A non-blank value replaces the destination of every file and every pattern in the chosen
        /// profile.
        /// </summary>
        [CommandLineParameter(
            Name = "DestinationFolder",
            Command = "d",
            Required = false,
            Value = null,
            Description = "Path to where data should be placed")]
        public string DestinationFolder { get; set; }

        /// <summary>
        /// Silent hides progress blocks and every message routed through Program's WriteLine
        /// helper, including result lines and exception text.
        /// </summary>
        [CommandLineParameter(
            Name = "Silent",
            Required = false,
            Command = "s",
            Value = true,
            Description = "Mode which can disable indication of execution progress")]
        public bool Silent { get; set; }

        [CommandLineParameter(
            Name = "WithoutPause",
            Required = false,
            Command = "wp",
            Value = false,
            Description = "Removes a pause after completion")]
        public bool WithoutPause { get; set; }

        /// <summary>
        /// ConnectedPlatforms and DatasetList are checked before any workflow starts.
        /// ConnectedPlatforms takes precedence when both are set.
        /// </summary>
        [CommandLineParameter(
            Name = "ConnectedPlatforms",
            Required = false,
            Command = "c",
            Value = false,
            Description = "List the currently connected platforms… other options are ignored")]
        public bool ConnectedPlatforms { get; set; }

        [CommandLineParameter(
           Name = "DatasetList",
           Required = false,
           Command = "l",
           Value = false,
           Description = "List the datasets that are currently installed… other options are ignored.")]
        public bool DatasetList { get; set; }

        /// <summary>
        /// Program never reads this property. Help text is printed only where parsing throws
        /// CommandLineHelpException.
        /// </summary>
        [CommandLineParameter(
            Command = "?",
            Default = false,
            Description = "Show Help (optional argument)",
            Name = "Help",
            IsHelp = true)]
        public bool Help { get; set; }

        #endregion
    }
}
