namespace UpgradeStudio
{
    /// <summary>
    /// Application-wide state: whether a long operation is running (closing the window then asks
    /// before leaving).
    /// </summary>
    public class ApplicationInfo
    {
        private static readonly ApplicationInfo _instance = new ApplicationInfo();

        public static ApplicationInfo Instance
        {
            get { return _instance; }
        }

        public bool IsBusy { get; set; }
    }
}
