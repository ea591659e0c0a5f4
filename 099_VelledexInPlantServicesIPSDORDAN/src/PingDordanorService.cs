using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Unity;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    /// <summary>
    /// Checks that the service can be reached by running a full user sign-in through
    /// AuthenticateDordanorUser.
    /// </summary>
    public class PingDordanorService : Interfaces.Tasks.IAuthenticateUser
    {
        private const String _infoId = "AuthenticateDordanorUser";
        private IDordanorLogger _logger = null;
        private IUnityContainer _container;

        public PingDordanorService(IDordanorLogger logger)
        {
            this._logger = logger;
        }
        /// <summary>
        /// The same container supplies the logger and is passed on to AuthenticateDordanorUser.
        /// </summary>
        public PingDordanorService(IUnityContainer container)
        {
            this._container = container;
            this._logger = this._container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorAuthenticateUserRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            try
            {
                AuthenticateDordanorUser authenticateDordanorUser = new AuthenticateDordanorUser(this._container);
                // Progress<T> posts each report to the synchronization context captured here, or
                // to the thread pool if there is none, so console lines may appear out of order or
                // after the task completes.
                Progress<DordanorRequestProgress> progressReporter = new Progress<DordanorRequestProgress>(PingDordanorService.ReportProgress);
                return await authenticateDordanorUser.ProcessTask(requestSpecifier, userContext, cancellationToken, progressReporter);
            }
            catch (Exception e)
            {
                // Failures are logged under the AuthenticateDordanorUser id before being passed back to
                // the caller.
                this._logger.LogException(_infoId, e);
                throw e;
            }
        }

        static private void ReportProgress(DordanorRequestProgress obj)
        {
            // Only the completion percentage is written.
            Console.WriteLine(obj.PercentCompletedValue);
        }
    }
}
