/*
 * Rotates an advertisement display through the .html files at the top level of a folder,
 * publishing the current file path through AdvertisementSource so bound views are notified. The
 * constructor shows the first file at once and starts a System.Timers.Timer whose Elapsed event
 * calls UpdateAdvertisement, which moves to the next file each interval. PauseAdvertisement and
 * Dispose both drop the timer through DisposeTimer, so a later StartAdvertisement builds a fresh
 * timer and shows the next file immediately.
 */
using System;
using System.IO;
using System.Linq;

namespace ConfigurationManagementApp.BaseClasses
{
    public class AdvertisementViewModel : BaseViewModel, IDisposable
    {
        #region Private Variables

        private readonly string _advertisementFolderPath;
        private readonly int _advertisementUpdateDurationInSeconds;

        private System.Timers.Timer _advertisementTimer;
        /// <summary>
        /// Full path of the file now shown; UpdateAdvertisement reads it to work out which file
        /// comes next.
        /// </summary>
        private string _advertisementSource;

        #endregion Private Variables

        #region Public Properties

        public string AdvertisementSource
        {
            get { return _advertisementSource; }
            set
            {
                if (_advertisementSource == value)
                    return;
                _advertisementSource = value;
                NotifyPropertyChanged("AdvertisementSource");
            }
        }

        #endregion Public Properties

        #region Constructors

        public AdvertisementViewModel(string pAdvertisementFolderPath,int pAdvertisementUpdateDurationInSeconds)
        {
            _advertisementFolderPath = pAdvertisementFolderPath;
            _advertisementUpdateDurationInSeconds = pAdvertisementUpdateDurationInSeconds;
            StartAdvertisement();
        }

        #endregion Constructors

        #region Public Functions

        public void StartAdvertisement()
        {
            if (_advertisementTimer == null)
            {
                // Runs the update once before the timer exists, so a file is shown without waiting
                // a full interval; after a pause this also advances by one file.
                UpdateAdvertisement(this,null);
                _advertisementTimer = new System.Timers.Timer();
                _advertisementTimer.Elapsed += UpdateAdvertisement;
                // Seconds become the milliseconds the timer expects, e.g. 30 gives 30000;
                // System.Timers.Timer rejects an interval of zero or less, so the duration must be
                // positive.
                _advertisementTimer.Interval = _advertisementUpdateDurationInSeconds * 1000;
            }

            // Also restarts a timer that exists but is stopped; a timer that is already running is
            // left alone.
            if (_advertisementTimer!=null&&_advertisementTimer.Enabled == false)
                _advertisementTimer.Start();
        }

        public void PauseAdvertisement()
        {
            DisposeTimer();
        }

        private void UpdateAdvertisement(object sender,EventArgs e)
        {
            string tempSource = null;
            if (Directory.Exists(_advertisementFolderPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(_advertisementFolderPath);
                var advertisementFileInfos = directoryInfo.GetFiles("*.html", SearchOption.TopDirectoryOnly);
                if (advertisementFileInfos.Any())
                {
                    //If only one file in the folder,then set that file as the source
                    if (advertisementFileInfos.Length == 1)
                        tempSource = advertisementFileInfos[0].FullName;
                    //If multiple files in the folder, then check are we already showing any file and then the next file will be displayed.Otherwise, set the first file as source.
                    else//then file resluts greater than one 
                    {
                        if (string.IsNullOrEmpty(_advertisementSource))
                            tempSource = advertisementFileInfos[0].FullName;
                        else
                        {
                            // If the current source matches no file, the loop ends with fileIndex
                            // equal to Length and the next index wraps to 0. For example, with
                            // three files a source matching none of them gives the first file, and
                            // so does a source matching the last file.
                            int fileIndex = 0;
                            for (; fileIndex < advertisementFileInfos.Length; fileIndex++)
                            {
                                // Equals here is an ordinal, case-sensitive match on the full
                                // path.
                                if (advertisementFileInfos[fileIndex].FullName.Equals(_advertisementSource))
                                    break;
                            }
                            int nextFileIndex = fileIndex + 1 < advertisementFileInfos.Length
                                ? fileIndex + 1
                                : 0;
                            tempSource = advertisementFileInfos[nextFileIndex].FullName;
                        }
                    }
                }
            }

            // A missing folder or a folder with no .html files ends here with a fixed fallback,
            // which is a bare file name rather than a full path.
            if (string.IsNullOrEmpty(tempSource))
                tempSource = "StreamlineDeviceCommissioning.html";

            AdvertisementSource = tempSource;
        }

        #region IDisposable

        private void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            DisposeTimer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable

        #region Private Functions

        private void DisposeTimer()
        {
            if (_advertisementTimer == null)
                return;

            _advertisementTimer.Stop();
            _advertisementTimer.Dispose();
            // Clearing the field lets StartAdvertisement create and wire up a new timer.
            _advertisementTimer = null;
        }

        #endregion Private Functions

        #endregion Public Functions
    }
}
