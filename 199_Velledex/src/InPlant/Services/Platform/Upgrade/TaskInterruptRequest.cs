using System.Threading;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// The request for the asynchronously run method to be interrupted.
    /// </summary>
    public class TaskInterruptRequest : System.IDisposable
    {
      /// <summary>
      /// Volatile so a worker thread polling IsIssued sees a flag set from another thread.
      /// </summary>
      private volatile bool _isIssued;
      private readonly ManualResetEvent _sleepInterruptedEvent;

      /// <summary>
      /// Initializes a new instance of the <see cref="TaskInterruptRequest"/> class.
      /// </summary>
      public TaskInterruptRequest()
      {
         _sleepInterruptedEvent = new ManualResetEvent(false);
      }
      
      /// <summary>
      /// Gets or sets a value indicating whether the request is issued.
      /// </summary>
      /// <value><c>true</c> if this instance is issued to cancel the process; 
      ///   otherwise, <c>false</c>.</value>
      public bool IsIssued
      {
        get { return _isIssued; }
        set
        {
          _isIssued = value;
          if (value)
          {
            // Manual reset keeps the event signalled, so every current and future Sleep call
            // wakes, not just one waiter.
            _sleepInterruptedEvent.Set();
          }
        }
      }

      /// <summary>
      /// Performs application-defined tasks associated with freeing, 
      ///   releasing, or resetting unmanaged resources.
      /// </summary>
      public void Dispose()
      {
        // Sleep or setting IsIssued after disposal operates on a disposed event.
        _sleepInterruptedEvent.Dispose();
      }
      
      /// <summary>
      /// Suspends the current <see cref="T:System.Threading.Thread"/> for 
      ///   the specified number of milliseconds.
      /// </summary>
      /// <param name="milliseconds">Number of milliseconds for which 
      ///   this thread will be suspended.</param>
      public void Sleep(int milliseconds)
      {
         // Returns early as soon as IsIssued is set to true, so a cancelled task stops waiting at
         // once; the event is never reset, so later calls return immediately too.
         _sleepInterruptedEvent.WaitOne(milliseconds);
      }
   }
}
