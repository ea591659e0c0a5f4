using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    /// <summary>
    /// The error a server answers with instead of a descriptor or a block.
    /// </summary>
    public class ExceptionDescriptor
    {
        public string DataId { get; set; }

        public Exception Exception { get; set; }
    }
}
