namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    using System;

    /// <summary>
    /// Lets the relay handler be called through an interface, including across application domains.
    /// </summary>
    public interface IAuxProgressSupport
    {
        void ProgressOnProgressChanged(object sender, EventArgs eventArgs);
    }

    /// <summary>
    /// This is an auxiliary progress class - used to relay progress change events
    /// between an existing IProgressSupport class and an ProgressSupportAdapter class.
    /// </summary>
    public class AuxProgressSupport : MarshalByRefObject, IAuxProgressSupport
    {
        /// <summary>
        /// Kept private so outside code can only add or remove handlers, never raise or clear the
        /// event.
        /// </summary>
        private event EventHandler AuxProgressChangedEvent;

        public event EventHandler AuxProgressChanged
        {
            add { AuxProgressChangedEvent += value; }
            remove { AuxProgressChangedEvent -= value; }
        }

        public void ProgressOnProgressChanged(object sender, EventArgs eventArgs)
        {
            // With no subscribers the notice is dropped instead of throwing.
            if (AuxProgressChangedEvent != null)
            {
                // Passes the original sender on unchanged, so subscribers see the source object
                // rather than this relay.
                AuxProgressChangedEvent(sender, eventArgs);
            }
        }
    }
}
