/*
 * Defines delivery outcomes, the callback that receives a message id with its outcome, and a
 * tracker contract that starts tracking messages, keeps callbacks per application id and marks
 * messages delivered or failed by id.
 */
using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    public enum MessageDeliveryResult
    {
        None,
        Delivered,
        NotDelivered,
        TimeoutExpired,
        /// <summary>
        /// Alias names share their values, so Success and Ok equal Delivered, and Failed and Fail
        /// equal NotDelivered.
        /// </summary>
        Success = Delivered,
        Failed = NotDelivered,
        Fail = NotDelivered,
        Ok = Delivered
    }

    public delegate void MessageDeliveredDelegate(string messageId, MessageDeliveryResult deliveryResult);

    public interface IMessageDeliveryTracker : IDisposableResource, IDisposable
    {
        void StartTracking(IMessage message);
        void RegisterCallback(string appId, MessageDeliveredDelegate callback);
        void UnregisterCallback(string appId);
        void MarkAsDelivered(string messageId);
        void MarkAsFailed(string messageId);
    }
}
