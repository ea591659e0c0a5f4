using System;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Runs queued callbacks one after another, in the order they were queued.
    /// </summary>
    public class CallbackQueueProcessor : QueueProcessor<Action>
    {
        protected override void Process(Action item)
        {
            item();
        }
    }
}
