/*
 * Carries the header for a service request: an identifier, a type string, a task value, and
 * destination, source and callback addresses. Every property is a bare get and set over its field,
 * and no constructor is declared, so the caller must assign Id itself because nothing here
 * generates one.
 */
using System;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using CommonLibraries.Types;

namespace CommonLibraries.DataTransferObjects
{
    [Serializable]
    public class ServiceParameterHeader
    {
		Guid            _id;
		String          _type;
		ServiceTasks    _task;
		Address         _destinationAddress;
		Address         _sourceAddress;
		/// <summary>
		/// Separate from the source address, so a reply can be directed somewhere other than the
		/// sender.
		/// </summary>
		Address         _callbackAddress;

		public Guid Id { get { return _id; } set { _id = value; } }
		public String Type { get { return _type; } set { _type = value; } }
		public ServiceTasks Task { get { return _task; } set { _task = value; } }
		public Address DestinationAddress { get { return _destinationAddress; } set { _destinationAddress = value; } }
		public Address SourceAddress { get { return _sourceAddress; } set { _sourceAddress = value; } }
		public Address CallbackAddress { get { return _callbackAddress; } set { _callbackAddress = value; } }
    }
}
