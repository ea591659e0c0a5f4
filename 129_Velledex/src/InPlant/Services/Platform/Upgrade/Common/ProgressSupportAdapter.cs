namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    using System;

    /// <summary>
    /// This is a progress adapter class used for chaining IProgressSupport objects.
    /// The source IProgressSupport object sends a change notification to the AuxProgressSupport 
    /// object (which subscribed to changnes), and the AuxProgressSupport object sends a progress
    /// change notification to the adapter object (which subscribed to changes as well) 
    /// which in turn notifies the subscribers.
    /// 
    /// GetPercentage returns progress percentage from the chained IProgressSupport object.
    /// 
    /// </summary>
    public class ProgressSupportAdapter : MarshalByRefObject, IProgressSupport
    {
        /// <summary> 
        /// The ProgressChanged event holder.
        /// </summary>
        public event EventHandler ProgressChanged;

        /// <summary>
        /// Chains the operation with the IProgressSupport source object.
        /// </summary>
        /// <param name="progress">The source progress object</param>
        public ProgressSupportAdapter(IProgressSupport progress)
        {
            // Fails at construction so GetPercentage never meets a null source later.
            if (progress == null)
            {
                throw new ArgumentNullException("progress");
            }

            _progress = progress;
            _auxProgressSupport = new AuxProgressSupport();

            // The source holds a handler on the relay object, and the relay holds one on this
            // adapter, so this adapter lives at least as long as the source and is never
            // unsubscribed.
            _progress.ProgressChanged += _auxProgressSupport.ProgressOnProgressChanged;
            // This subscription completes the chain; without it relayed notices would stop at the
            // relay.
            _auxProgressSupport.AuxProgressChanged += ProgressOnProgressChanged;
        }

        /// <summary>
        /// Returns the operation progress percentage of the chained source object.
        /// </summary>
        /// <returns>percentage of data processed - not adjusted in any way.</returns>
        public double GetPercentage()
        {
            // Reads the source on every call, so the value is never cached here.
            return _progress.GetPercentage();
        }

        /// <summary>
        /// A handler that gets called when the ProgressChanged event is invoked.
        /// </summary>
        /// <param name="sender">Object sending the notification</param>
        /// <param name="eventArgs">Event arguments</param>
        public void ProgressOnProgressChanged(object sender, EventArgs eventArgs)
        {
            // With no subscribers the notice is dropped instead of throwing.
            if (ProgressChanged != null)
            {
                // The sender is the original source, not this adapter.
                ProgressChanged(sender, eventArgs);
            }
        }

        readonly IProgressSupport _progress;
        readonly AuxProgressSupport _auxProgressSupport;
    }
}
