/*
 * Wraps an already-connected TcpClient as a Connection. The constructor records the endpoints and
 * connection type, sets a send timeout, finishes initialization and then starts an asynchronous
 * read loop. Each read copies the received bytes into a new array, passes them to
 * AddDataToHandling and starts the next read on the same buffer. A zero-byte read, or any read or
 * send error, disposes the connection. Disposal is guarded by a lock and a flag, so the socket is
 * closed once before the base cleanup runs.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
	using System;
	using System.Net;
	using System.Net.Sockets;

	public sealed class TcpConnection : Connection, ITcpConnection
	{
		private readonly TcpClient _client;

		private bool _isDisposed;

		private string _instanceName;

		protected override int InputBufferSize => Constants.ConnectivityTcpInputBufferSize;

		protected override int OutputBufferSize => 0;

		public IPEndPoint RemoteEndPoint { get; private set; }

		public IPEndPoint LocalEndPoint { get; private set; }

		/// <summary>
		/// Public entry point: the type allows both directions and ping requests are required.
		/// </summary>
		public TcpConnection(TcpClient client)
			: this(client, ConnectionType.LAN_TCP_OUTGOING | ConnectionType.LAN_TCP_INCOMING, true)
		{
		}

		private readonly object _syncObject = new object();

		/// <summary>
		/// BeginRead is the last step, so a callback can only fire after the endpoints, type and
		/// initialization are in place.
		/// </summary>
		internal TcpConnection(TcpClient client, ConnectionType connectionType, bool isPingRequestReuired)
		{
			if (client == null) throw new ArgumentNullException(nameof(client));

			RemoteEndPoint = (IPEndPoint)client.Client.RemoteEndPoint;
			LocalEndPoint = (IPEndPoint)client.Client.LocalEndPoint;
			ConnectionAddress = RemoteEndPoint.Address.ToString();

			// A type with neither TCP flag, for example one holding only some other flag, is
			// replaced by both flags; otherwise the passed value is kept as is, including any
			// extra bits.
			TypeOfConnection = ((connectionType & (ConnectionType.LAN_TCP_OUTGOING | ConnectionType.LAN_TCP_INCOMING)) == 0) ?
					   (ConnectionType.LAN_TCP_OUTGOING | ConnectionType.LAN_TCP_INCOMING) : connectionType;

			IsPingRequestRequired = isPingRequestReuired;
			_client = client;

			// 10 seconds is 10000 ms; this bounds the synchronous Write in SendInternal.
			_client.SendTimeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds;
			Sync.FinishInitialization();
			BeginRead(new StateObject(InputBufferSize));
		}

		public override string ToString()
		{
			if (_instanceName == null)
			{
				try
				{
					_instanceName = string.Format("#{0}# {{0}} TCP CONNECTION:{1}", ConnectionId, RemoteEndPoint);
				}
				catch (Exception)
				{
					_instanceName = string.Format("#{0}# {{0}} TCP CONNECTION:Disposed", ConnectionId);
				}
			}
			return string.Format(_instanceName, IsDisposed ? "DISPOSED" : "ALIVE");
		}

		protected override void SendInternal(byte[] bytes, int offset, int count)
		{
			try
			{
				var stream = _client.GetStream();

				stream.Write(bytes, offset, count);
			}
			catch (Exception ex)
			{
				Log.Trace("{0} send error {1}", ToString(), ex);
				Dispose();
			}
		}

		protected override void HandleDisposing()
		{
			// A send error and a read callback can both call Dispose; the lock and flag make only
			// the first one close the socket.
			lock (_syncObject)
			{
				if (_isDisposed)
				{
					return;
				}
				_isDisposed = true; // dispose - execute once

				try
				{
					if (_client.Client != null)
					{
						_client.Client.Dispose();
						_client.Close();
					}
				}
				catch (Exception ex)
				{
					Log.Trace("{0} dispose error {1}", ToString(), ex);
				}
			}

			// The early return above means this base cleanup also runs only on the first call.
			base.HandleDisposing();
		}

		private void BeginRead(StateObject state)
		{
			try
			{
				var stream = _client.GetStream();

				// The same state buffer is reused for every read.
				stream.BeginRead(state.Buffer, 0, state.Buffer.Length, ReadCallback, state);
			}
			catch (Exception ex)
			{
				Log.Trace("{0} begin read error {1}", ToString(), ex.Message);
				Dispose();
			}
		}

		private void ReadCallback(IAsyncResult ar)
		{
			try
			{
				var state = (StateObject)ar.AsyncState;

				var stream = _client.GetStream();

				var bytesRead = stream.EndRead(ar);

				// A zero-byte read means the peer closed the connection, so it is disposed.
				if (bytesRead == 0)
				{
					Dispose();
					return;
				}

				if (bytesRead > 0)
				{
					// data available - copy data from calculated buffer
					var bytes = new byte[bytesRead];
					// The copy is needed because the next BeginRead overwrites state.Buffer.
					Buffer.BlockCopy(state.Buffer, 0, bytes, 0, bytes.Length);

					// push it into processing
					AddDataToHandling(bytes);
				}

				// continue to read
				BeginRead(state);
			}
			catch (Exception ex)
			{
				Log.Trace("{0} read callback error {1}", ToString(), ex);
				Dispose();
			}
		}
	}
}
