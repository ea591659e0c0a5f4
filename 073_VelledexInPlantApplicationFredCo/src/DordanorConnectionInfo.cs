using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Unity;

namespace Velledex.InPlant.Application.Fred.Common.Helpers
{
    /// <summary>
    /// Defines the <see cref="DordanorConnectionInfo" />
    /// </summary>
    public static class DordanorConnectionInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether IsConnectedToDordanor
        /// </summary>
        public static bool IsConnectedToDordanor { get; set; }

        /// <summary>
        /// Gets or sets the DORDANORUser
        /// </summary>
        public static IUserAccount DORDANORUser { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether DORDANORUserIsLoggedIn
        /// </summary>
        public static bool DORDANORUserIsLoggedIn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether KeepUserLogIn
        /// </summary>
        public static bool KeepUserLogIn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether UseOTP
        /// </summary>
        public static bool UseOTP { get; set; }

        /// <summary>
        /// Gets or sets the Container
        /// </summary>
        public static IUnityContainer Container { get; set; }

        /// <summary>
        /// Process-wide flag with no synchronization; every reader shares the last value written,
        /// and it stays false until something sets it.
        /// </summary>
        public static bool InternetConnection { get; set; }
    }
}
