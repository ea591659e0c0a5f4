namespace Velledex.Dragon.Utility
{
    using System;

    /// <summary>
    /// Provides communication with Dragon process.
    /// </summary>
    public interface IRuntimeMessageWindow : IDisposable
    {
        /// <summary>
        /// Sends the specified message for execution.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        void PostMessage(RuntimeMessage message);

        /// <summary>
        /// Sends the specified message for execution.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="text">A text to be sent with message.</param>
        /// <exception cref="System.ArgumentNullException">text is null.</exception>
        void PostMessage(RuntimeMessage message, string text);

        /// <summary>
        /// Sends the specified message for execution.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="parameter">A additional message-dependent information.</param>
        void PostMessage(RuntimeMessage message, int parameter);

        /// <summary>
        /// Sends the specified message for execution.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="parameter">A additional message-dependent information.</param>
        /// <param name="text">A text to be sent with message.</param>
        /// <exception cref="System.ArgumentNullException">text is null.</exception>
        void PostMessage(RuntimeMessage message, int parameter, string text);

        /// <summary>
        /// Waits for message.
        /// </summary>
        /// <returns>Received message.</returns>
        /// <exception cref="System.TimeoutException">The message is not received.</exception>
        RuntimeMessage ReceiveMessage();
    }
}
