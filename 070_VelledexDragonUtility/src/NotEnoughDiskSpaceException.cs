/*
 * An IOException subtype for insufficient disk space; its constructors pass any message and inner
 * exception straight to IOException.
 */
using System;
using System.IO;

namespace Velledex.Dragon.Utility
{
    public class NotEnoughDiskSpaceException : IOException
    {
        public NotEnoughDiskSpaceException()
        {
        }
        public NotEnoughDiskSpaceException(string message) : base(message)
        {
        }
        public NotEnoughDiskSpaceException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
