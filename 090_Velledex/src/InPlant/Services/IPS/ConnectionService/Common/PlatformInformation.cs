/*
 * Pairs a platform identifier with the connection types it supports; both are set once through the
 * constructor and then only read.
 */
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.ConnectionService.Common
{
	public class PlatformInformation
	{
		#region Fields

		private readonly IEnumerable<ConnectionType> _connectionTypes;
		private readonly PlatformIdentifier _platformIdentifier;

		#endregion

		#region Constructor

		/// <summary>
		/// Leaves ConnectionTypes null and PlatformIdentifier at its type's default.
		/// </summary>
		public PlatformInformation() { }

		public PlatformInformation(PlatformIdentifier platformIdentifier, IEnumerable<ConnectionType> connectionTypes)
		{
			_platformIdentifier = platformIdentifier;
			// Keeps the caller's reference, so later changes to that sequence show through
			// ConnectionTypes.
			_connectionTypes = connectionTypes;
		}

		#endregion Constructor

		#region Public Properties
		public PlatformIdentifier PlatformIdentifier
		{
			get { return _platformIdentifier; }
		}

		public IEnumerable<ConnectionType> ConnectionTypes
		{
			get { return _connectionTypes; }
		}
		#endregion Public Properties
	}
}
