/*
 * Turns each upgrade operation (registration-file generation, install, update, uninstall, system
 * time sync) into a request sent over the platform request framework and waits for its result.
 * Every public method follows the same sequence: reject a null specifier, check that the
 * specifier's topic tag names that operation, call BeginRequest, attach the optional progress
 * callback to the returned operation, call EndRequest, and convert the raw result with
 * CreateResult. SubscribeToReport translates the operation's StateChanged events into
 * ProgressResult values. CreateResult turns the topic result into an UpgradeResult, reading in and
 * deleting the registration file the result points to when the status is successful.
 */
using System;
using System.IO;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.Requests;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    ///     Sends asynchronous requests to which a request handler implementing the <see cref="UpgradeRequestHandler"/> can respond to.
    /// </summary>
    public class UpgradeRequestSender : RequestSenderBase<UpgradeTopicData, UpgradeTopicResult>, IDragonService
    {
        /// <summary>
        /// Taken from LogManager.Logger at construction and shared by all the request methods for
        /// error and trace output.
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        ///     Initializes a new instance of the UpgradeRequestSender class.
        /// </summary>
        /// <param name="localEndPoint">The local endpoint that identifies this instance of the Upgrade Engine.</param>
        public UpgradeRequestSender(EndPoint localEndPoint)
            : base(localEndPoint, new Topic<string>[] { new Topic<string>("BROWSE"), new Topic<string>("INSTALL"), new Topic<string>("UNINSTALL"), new Topic<string>("UPDATE"), new Topic<string>("REGISTRATION"), new Topic<string>("SYSTEMTIMESYNC") }, true, false)
        {
            // Assigned before Start() so the logger is already set when any request method runs on
            // a started instance.
            _log = LogManager.Logger;
            // Called inside the constructor, so a newly built sender is already started and
            // callers make no separate start call; the six topics passed to the base constructor
            // match the tags the public methods accept.
            Start();
        }

        /// <see cref="IDragonService.GenerateRegistrationFile"/>
        public UpgradeResult GenerateRegistrationFile(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null)
        {
            // Validate
            if (requestSpec == null)
            {
                _log.Error("The request specifier is null");
                throw new ArgumentNullException("requestSpec");
            }

            // The specifier must carry the BROWSE topic, which is what
            // UpgradeSpecifierBuilder.BuildBrowse produces; a specifier built for another topic is
            // logged and rejected with ArgumentException before anything is sent.
            if (!requestSpec.Topic.Tag.CmpCase("BROWSE"))
            {
                _log.Error("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag);
                throw new ArgumentException(string.Format("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag), "requestSpec");
            }

            // Begin
            _log.Trace("Requesting a registration file");
            // Starts the request and returns an operation handle; nothing is sent if either
            // validation check above fails.
            var requestOperation = BeginRequest(requestSpec);

            // Subscribing after BeginRequest means a StateChanged raised before this line cannot
            // reach the progress callback, because a C# event only calls handlers attached at the
            // moment it is raised.
            SubscribeToReport(progressReporter, requestOperation);
            _log.Trace("The registration file async operation has started");

            // Result
            var dataResult = EndRequest(requestOperation);
            _log.Trace("The registration file result has been received");

            // Once EndRequest has returned its result, this conversion may read and delete a file,
            // so it must follow EndRequest.
            return CreateResult(dataResult);
        }

        /// <see cref="IDragonService.Install"/>
        public UpgradeResult Install(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null)
        {
            // Validate
            if (requestSpec == null)
            {
                _log.Error("The request specifier is null");
                throw new ArgumentNullException("requestSpec");
            }

            // Expects the INSTALL topic produced by UpgradeSpecifierBuilder.BuildInstall.
            if (!requestSpec.Topic.Tag.CmpCase("INSTALL"))
            {
                _log.Error("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag);
                throw new ArgumentException(string.Format("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag), "requestSpec");
            }

            // Begin
            _log.Trace("Installing");
            var requestOperation = BeginRequest(requestSpec);

            SubscribeToReport(progressReporter, requestOperation);
            _log.Trace("The install async operation has started");

            // Result
            var dataResult = EndRequest(requestOperation);
            _log.Trace("The install result has been received");

            return CreateResult(dataResult);
        }

        /// <see cref="IDragonService.Update"/>
        public UpgradeResult Update(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null)
        {
            // Validate
            if (requestSpec == null)
            {
                _log.Error("The request specifier is null");
                throw new ArgumentNullException("requestSpec");
            }

            // Expects the UPDATE topic produced by UpgradeSpecifierBuilder.BuildUpdate.
            if (!requestSpec.Topic.Tag.CmpCase("UPDATE"))
            {
                _log.Error("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag);
                throw new ArgumentException(string.Format("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag), "requestSpec");
            }

            // Begin
            _log.Trace("Updating");
            var requestOperation = BeginRequest(requestSpec);

            SubscribeToReport(progressReporter, requestOperation);
            _log.Trace("The update async operation has started");

            // Result
            var dataResult = EndRequest(requestOperation);
            _log.Trace("The update result has been received");

            return CreateResult(dataResult);
        }

        /// <see cref="IDragonService.Uninstall"/>
        public UpgradeResult Uninstall(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null)
        {
            // Validate
            if (requestSpec == null)
            {
                _log.Error("The request specifier is null");
                throw new ArgumentNullException("requestSpec");
            }

            // Expects the UNINSTALL topic produced by UpgradeSpecifierBuilder.BuildUninstall.
            if (!requestSpec.Topic.Tag.CmpCase("UNINSTALL"))
            {
                _log.Error("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag);
                throw new ArgumentException(string.Format("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag), "requestSpec");
            }

            // Begin
            _log.Trace("Uninstalling");
            var requestOperation = BeginRequest(requestSpec);

            SubscribeToReport(progressReporter, requestOperation);
            _log.Trace("The uninstall async operation has started");

            // Result
            var dataResult = EndRequest(requestOperation);
            _log.Trace("The uninstall result has been received");

            return CreateResult(dataResult);
        }

        /// <summary>
        ///     Sync system time from server.
        /// </summary>
        /// <param name="requestSpec">The specifier for the request.</param>
        /// <param name="progressReporter">The progress reporter for this Upgrade, which will callback incrementally to provide updated values of the completeness percentage.</param>
        /// <returns>The result of the request.</returns>
        public UpgradeResult SyncSystemTime(RequestSpecifier<UpgradeTopicData> requestSpec, Action<ProgressResult> progressReporter = null)
        {
            // Validate
            if (requestSpec == null)
            {
                _log.Error("The request specifier is null");
                throw new ArgumentNullException("requestSpec");
            }

            // Expects the SYSTEMTIMESYNC topic produced by
            // UpgradeSpecifierBuilder.BuildSyncSystemTime.
            if (!requestSpec.Topic.Tag.CmpCase("SYSTEMTIMESYNC"))
            {
                _log.Error("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag);
                throw new ArgumentException(string.Format("The request specifier contains an invalid topic tag: {0}", requestSpec.Topic.Tag), "requestSpec");
            }

            // Begin
            _log.Trace("Sync'ing the system time");
            var requestOperation = BeginRequest(requestSpec);

            SubscribeToReport(progressReporter, requestOperation);
            _log.Trace("The sync system time async operation has started");

            // Result
            var dataResult = EndRequest(requestOperation);
            _log.Trace("The sync system time result has been received");

            return CreateResult(dataResult);
        }

        #region Private Methods

        /// <summary>
        /// Bridges the generic async operation to the caller's callback, calling it once per
        /// StateChanged event with the mapped state and the operation's progress value.
        /// </summary>
        private static void SubscribeToReport(Action<ProgressResult> progressReporter, IAsyncOperation asyncResult)
        {
            // A null reporter is allowed: no handler is attached and the request runs without
            // progress reporting.
            if (progressReporter != null)
            {
                asyncResult.StateChanged += (sender, args) =>
                {
                    // Any operation state type other than the four handled below falls through and
                    // is reported as UpgradeState.Initial.
                    var state = UpgradeState.Initial;
                    switch (args.State.Type)
                    {
                        case AsyncOperationStateType.Running:
                        {
                            state = UpgradeState.Running;
                            break;
                        }
                        case AsyncOperationStateType.Completed:
                        {
                            state = UpgradeState.Completed;
                            break;
                        }
                        case AsyncOperationStateType.Paused:
                        {
                            state = UpgradeState.Paused;
                            break;
                        }
                        case AsyncOperationStateType.Cancelled:
                        {
                            state = UpgradeState.Cancelled;
                            break;
                        }
                    }

                    // Progress is forwarded unchanged as the percentage, so whatever scale the
                    // operation reports, for example 0.5 or 50, is what the caller sees.
                    progressReporter(new ProgressResult(state, args.State.Progress));
                };
            }
        }

        /// <summary>
        /// Shared by all five public methods, so the file handling below applies to every operation
        /// type, not only the registration request.
        /// </summary>
        private static UpgradeResult CreateResult(RequestResult<UpgradeTopicResult> dataResult)
        {
            string registrationFile = null;
            // On a failed status the file is left alone and RegistrationFile stays null.
            if (dataResult.Status.IsSuccessful)
            {
                // Reads the whole file into memory before deleting it; if reading throws, the
                // delete never runs and the exception reaches the caller.
                registrationFile = dataResult.TopicResultData.Data.RegistrationFilePath.ReadAllText();
                // The file on disk is consumed here, so after the call its text exists only in the
                // returned UpgradeResult and a second read of the same path would find nothing.
                File.Delete(dataResult.TopicResultData.Data.RegistrationFilePath);
            }

            // The exception fields are copied whether or not the status is successful, so a caller
            // can see HasException and its message even alongside a successful status.
            return new UpgradeResult(dataResult.Status)
            {
                RegistrationFile = registrationFile,
                HasException = dataResult.TopicResultData.Data.HasException,
                ExceptionMessage = dataResult.TopicResultData.Data.ExceptionMessage,
                ExceptionTypeName = dataResult.TopicResultData.Data.ExceptionTypeName
            };
        }

        #endregion
    }
}
