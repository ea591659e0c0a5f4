/*
 * Sets up a transfer workflow whose pre-step replaces the profile's file patterns with one
 * copy-everything rule for the radar export folder, and whose post-step empties the pattern list
 * again. Each step edits context.Profile.Patterns before calling the base ExecuteAsync, so the
 * base logic sees the edited list.
 */
using System;
using System.Threading.Tasks;
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Operations;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Workflows;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;

namespace Velledex.Dragon.FileTransferUtility.Plugin.RadarMasterDatabaseFileTransfer
{    
    public class RadarMasterWorkflowProvider : TransferWorkflowProvider
    {
        public RadarMasterWorkflowProvider() { }

        protected override PreOperation GetPreOperation(IPlatformServiceManager psm)
        {
            return new PreRadarMasterOperation();
        }
        protected override PostOperation GetPostOperation(IPlatformServiceManager psm)
        {
            return new PostRadarMasterOperation();
        }
    }


    class PostRadarMasterOperation : PostOperation
    {
        public PostRadarMasterOperation()
        {
        }
        public override async Task ExecuteAsync(OperationContext context, IProgress<ProgressResult> progress)
        {
            await Task.Delay(0);
            context.Profile.Patterns.Clear(); //Remove the default pattern

            // Because the list is cleared first, the base step runs with no patterns.
            await base.ExecuteAsync(context, progress);
        }
    }
    public class PreRadarMasterOperation : PreOperation
    {
        public PreRadarMasterOperation()
        {
        }

        public override async Task ExecuteAsync(OperationContext context, IProgress<ProgressResult> progress)
        {
            // Task.Delay(0) returns an already completed task, so this await does not yield.
            await Task.Delay(0);
            context.Profile.Patterns.Clear(); //Remove the default pattern

            // Destination is copied from the profile's current value, so files go wherever the
            // profile already points.
            context.Profile.Patterns.Add(new PatternItem()
            {
                DirectoryPath = @"\SDMemory\RosemountRadarMaster\Export\",
                Pattern = @"*.*",//AddAllFilesPatternItem
                TransferType = TransferType.Copy,
                Destination = context.Profile.Destination,
            });

            await base.ExecuteAsync(context, progress);
        }
    }
}
