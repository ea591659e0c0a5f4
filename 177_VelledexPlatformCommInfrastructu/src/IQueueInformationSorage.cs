/*
 * Reads all stored order ids by key and updates one destination's order id.
 */
using System.Collections.Generic;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
	public interface IQueueInformationSorage
	{
		Dictionary<string, int> GetOrderIds();
		void UpdateOrderId(string dstAddress, int orderId);
	}
}
