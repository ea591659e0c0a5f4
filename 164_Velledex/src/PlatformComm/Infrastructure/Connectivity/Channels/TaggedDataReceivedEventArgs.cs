namespace Velledex.PlatformComm.Infrastructure.Connectivity.Channels
{
    using System;

    /// <summary>
    /// Creates the tagged data received arguments.
    /// </summary>
    public class TaggedDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TaggedDataReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="tag">The tag.</param>
        /// <param name="data">The data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        public TaggedDataReceivedEventArgs(string tag, byte[] data, int offset, int count)
        {
            // Tag and data are required, but offset and count are stored unchecked, so a receiver
            // cannot assume they lie within the array.
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            Tag = tag;
            // The array is kept by reference, not copied; readers should use only Count bytes from
            // Offset, not Data.Length.
            Data = data;
            // Offset and count carry the window in the shared buffer, so a block may be a slice of
            // a larger array.
            Offset = offset;
            Count = count;
        }

        /// <summary>
        /// Gets the tag.
        /// </summary>
        public string Tag { get; private set; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        public int Offset { get; private set; }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count { get; private set; }
    }
}
