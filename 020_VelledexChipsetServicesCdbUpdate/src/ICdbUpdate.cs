/*
 * Contract to download Hornet and PIC images, abort, check the PIC boot block version, and raise
 * progress and abort-complete events.
 */
using System;

namespace Velledex.ChipsetServices.CdbUpdate.Interfaces
{
    public interface ICdbUpdate
    {
        EStatus Download( string hornetImagePath, string picImagePath );
        void AbortDownload();
        EStatus CheckPicBootBlkVersion();
        
        event EventHandler<DownloadProgressUpdateArgs> evDownloadProgressUpdate;
        event EventHandler evAbortDownloadComplete;
    }
}
