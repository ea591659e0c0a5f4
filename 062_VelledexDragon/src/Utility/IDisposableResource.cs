/*
 * Describes a disposable that reports its state through IsDisposed and announces disposal through
 * the Disposed event, which handlers can join via SubscribeToDisposed, as CompositeResource does.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.Dragon.Utility
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "False positive.")]
    public interface IDisposableResource : IDisposable
    {
        [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification = "Avoid code duplication.")]
        event EventHandler Disposed;

        Boolean IsDisposed { get; }

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Subscribe")]
        void SubscribeToDisposed(EventHandler handler);
    }
}
