using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Lifecycle shared by every timer; Stop disposes unless told otherwise and returns a time.
    /// </summary>
    public interface ITimerTask
    {
        void Start(DateTime dt);
        DateTime Stop(bool dispose = true);
        void Dispose();
    } // end of interface
} // end of namespace
