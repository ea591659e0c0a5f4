/*
 * Checks the arguments, opens an OsStore for the image type, streams the file to it one
 * driver-sized buffer at a time and then finalises the write. It logs progress whenever the
 * whole-percent value changes. A refused chunk throws IOException, and the using blocks close both
 * the file and the store handle on every exit path.
 */
using System;
using System.IO;
using Velledex.Dragon.Utility.Log;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    /// <summary>
    /// OS updater implementation
    /// </summary>
    public class OsUpdater : IOsUpdater
    {
        private readonly ILog _log;

        /// <summary>
        /// Initializes a new instance of the <see cref="OsUpdater"/> class.
        /// </summary>
        public OsUpdater()
        {
            _log = LogManager.Logger;
        }

        /// <summary>
        /// Updates the specified image file path.
        /// </summary>
        /// <param name="imageFilePath">The image file path.</param>
        /// <param name="imageType">The type of image.</param>
        public void Update(string imageFilePath, ImageType imageType)
        {
            if (imageFilePath == null)
            {
                throw new ArgumentNullException(nameof(imageFilePath));
            }

            // IMAGE_INVALID shares this value, so it is rejected too.
            if (imageType == ImageType.Unsupported)
            {
                throw new ArgumentOutOfRangeException(nameof(imageType), "OS ImageType is not supported.");
            }

            _log.Trace("OS update. Filepath: {0} image type: {1}", imageFilePath, imageType);
            using (var store = new OsStore(imageType))
            {
                var buffer = new byte[store.BufferSize];
                int progress = 0;

                using (var stream = File.OpenRead(imageFilePath))
                {
                    int numBytesRead;
                    // Any read shorter than the buffer marks the store write-protected, so only
                    // the final read may come up short. An empty file skips the loop, so no
                    // division by zero occurs.
                    while ((numBytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (!store.WritePartialImage(buffer, numBytesRead))
                        {
                            throw new System.IO.IOException("OS Update. Unable to write image data");
                        }
                        // The cast truncates toward zero: Position 4096 of Length 10000 gives 40.
                        var percentage = (int)(100.0 * stream.Position / stream.Length);
                        if (progress != percentage)
                        {
                            progress = percentage;
                            _log.Trace("OS Update. Progress: {0}", progress);
                        }
                    }
                }
                // EndWriteImage reports failure only through its return value and the log, so
                // Update returns normally either way.
                store.EndWriteImage();
            }
            _log.Trace("OS update. Complete. Device should be restarted");
        }
    }
}
