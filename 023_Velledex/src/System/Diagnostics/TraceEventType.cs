using System.ComponentModel;

namespace System.Diagnostics
{
    //
    // Summary:
    //     Specifies the event type of the trace data.
    public enum TraceEventType
    {
        //
        // Summary:
        //     Fatal error or application crash.
        Critical = 1,
        //
        // Summary:
        //     Recoverable error.
        Error = 2,
        //
        // Summary:
        //     Noncritical problem.
        Warning = 4,
        //
        // Summary:
        //     Informational message.
        Information = 8,
        //
        // Summary:
        //     Debugging trace.
        Verbose = 16,
        //
        // Summary:
        //     Starting of a logical operation.
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Start = 256,
        //
        // Summary:
        //     Stopping of a logical operation.
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Stop = 512,
        //
        // Summary:
        //     Suspension of a logical operation.
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Suspend = 1024,
        //
        // Summary:
        //     Resumption of a logical operation.
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Resume = 2048,
        //
        // Summary:
        //     Changing of correlation identity.
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        Transfer = 4096,
    }
}
