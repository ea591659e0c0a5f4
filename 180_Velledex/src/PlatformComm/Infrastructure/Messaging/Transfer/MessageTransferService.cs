/*
 * Sends messages and delivery confirmations through the next-hop platform chosen by the topology
 * analyzer, and raises events for those received. An outgoing message is serialized after 64
 * reserved bytes as an optional raw-body block followed by its XML form, with a checksum inserted
 * when delivery verification is requested. It is then enqueued under the message tag. A
 * confirmation is one type byte plus the UTF-16 message ID under the confirmation tag. Each
 * platform the manager creates is hooked so its tagged data is decoded by tag and raised as an
 * event. A disposed platform is unhooked once its threads exit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	/// <summary>
	/// Provides a universal high-level interface to transfer messages to and from remote entities.
	/// </summary>
	public sealed class MessageTransferService : CompositeResource, IMessageTransferService
	{
		#region Private

		/// <summary>
		/// Both tags label outgoing data and are matched case-sensitively in
		/// PlatformTaggedDataReceived; data under any other tag is ignored.
		/// </summary>
		private const string MessageTag = "MESSAGE";
		private const string ConfirmationTag = "CONFIRMATION";
		/// <summary>
		/// Written before a raw byte body. Deserialize reads the first four bytes and treats the
		/// data as a body block only when they equal this value; otherwise it rewinds and reads XML
		/// from the start.
		/// </summary>
		private const uint BodyBytesMark = 0xDEADCAFE;
		/// <summary>
		/// Initial stream capacity in Send; a byte body's length is added to it.
		/// </summary>
		private const int DefaultMessageSize = 16 * 1024;
		/// <summary>
		/// Send leaves this many bytes in front of the serialized message before calling Serialize.
		/// </summary>
		private const int MaximumTagSize = 64;

		private readonly ILog _log = LogManager.Logger;

		#endregion

		#region Static

		/// <summary>
		/// Serialize and Deserialize share this instance, so both sides compute the checksum the
		/// same way.
		/// </summary>
		private static readonly IChecksumCalculator ChecksumCalculator = new CrcChecksumCalculator();

		public static void Serialize(IMessage message, MemoryStream stream)
		{
			int messageStart = (int) stream.Position;
			BinaryWriter writer = new BinaryWriter(stream);
			byte[] rawBody;

			// The body is briefly set to null below, so the lock keeps other code locking SyncRoot
			// from seeing the message without its body.
			lock (message.SyncRoot)
			{
				rawBody = message.Body as byte[];
				if (rawBody != null)
				{
					writer.Write(BodyBytesMark);
					writer.Write(rawBody.Length);
					writer.Write(rawBody);
					// Cleared so the XML serializer does not write the bytes again; they already
					// travel in the binary block and are put back right after.
					message.Body = null;
				}

				XmlSerializer serializer = new XmlSerializer(typeof(Message));
				serializer.Serialize(stream, message);

				if (rawBody != null)
				{
					message.Body = rawBody;
				}
			}

			int messageEnd;
			// Every type other than None gets a checksum here, as Deserialize demands one for
			// each of them.
			if (message.Header.VerificationType != MessageDeliveryVerificationType.None)
			{
				// GetBuffer exposes the stream's underlying array. InsertChecksum reports the
				// data's new start through messageStart, which the stream position is then set to.
				ChecksumHelper.InsertChecksum(stream.GetBuffer(), messageStart, (int) stream.Length - messageStart, ChecksumCalculator, out messageStart, out messageEnd);
			}

			// Send takes this position as the start of the range to transmit.
			stream.Position = messageStart;
		}

		public static IMessage Deserialize(byte[] data, int offset, int count)
		{
			int dataOffset;
			int dataCount;
			// ExtractChecksum separates any checksum and narrows offset and count to the message
			// data; a null checksum is accepted only if the message turns out to need no
			// verification.
			byte[] checksum = ChecksumHelper.ExtractChecksum(data, offset, count, out dataOffset, out dataCount);
			offset = dataOffset;
			count = dataCount;

			// The stream wraps the whole array, so positions are absolute indexes into data.
			using (MemoryStream stream = new MemoryStream(data))
			using (BinaryReader reader = new BinaryReader(stream))
			{
				stream.Position = offset;

				bool containsBody = false;
				byte[] rawBody = null;

				uint bodyMark = reader.ReadUInt32();
				if (bodyMark == BodyBytesMark)
				{
					int length = reader.ReadInt32();
					// Bytes left in the data range after the length field. For example, with
					// offset 10 and count 100, the position after the mark and length is 18, so 92
					// bytes remain and a length of 93 is rejected.
					long available = (long) offset + count - stream.Position;
					if (length < 0 || length > available)
					{
						throw new InvalidDataException("The message body length is invalid");
					}
					rawBody = reader.ReadBytes(length);
					containsBody = true;
				}
				else
				{
					// No body block, so XML starts at offset.
					stream.Position = offset;
				}

				XmlSerializer serializer = new XmlSerializer(typeof(Message));
				IMessage message = (IMessage)serializer.Deserialize(stream);
				if (containsBody)
				{
					message.Body = rawBody;
				}

				if (message.Header.VerificationType != MessageDeliveryVerificationType.None)
				{
					if (checksum == null)
					{
						throw new InvalidDataException("The message data does not contain a checksum");
					}

					// The checksum covers the whole range returned by ExtractChecksum, both the
					// body block and the XML.
					byte[] calculatedChecksum = ChecksumCalculator.Calculate(data, offset, count);
					if (!checksum.SequenceEqual(calculatedChecksum))
					{
						throw new InvalidDataException("The message checksum is invalid");
					}
				}

				return message;
			}
		}

		/// <summary>
		/// Copies only the six known link flags from the header, so any other bits are dropped. A
		/// header with Serial and Network plus an unknown bit yields Serial | Network; a header
		/// with none of them yields None.
		/// </summary>
		private static ConnectionType SelectConnectionType(IMessage message)
		{
			ConnectionType connectionType = ConnectionType.None;
			// The header's link flags have the same values as the connection types.
			ConnectionType headerConnectionType = (ConnectionType) message.Header.ConnectionType;
			if ((headerConnectionType & ConnectionType.Serial) != 0)
			{
				connectionType |= ConnectionType.Serial;
			}
			if ((headerConnectionType & ConnectionType.Modem) != 0)
			{
				connectionType |= ConnectionType.Modem;
			}
			if ((headerConnectionType & ConnectionType.Network) != 0)
			{
				connectionType |= ConnectionType.Network;
			}
			if ((headerConnectionType & ConnectionType.SMS) != 0)
			{
				connectionType |= ConnectionType.SMS;
			}
			if ((headerConnectionType & ConnectionType.SMSRelay) != 0)
			{
				connectionType |= ConnectionType.SMSRelay;
			}
			if ((headerConnectionType & ConnectionType.SMSWIS) != 0)
			{
				connectionType |= ConnectionType.SMSWIS;
			}

			return connectionType;
		}

		#endregion

		private readonly IPlatformManager _platformManager;
		private readonly ITopologyAnalyzer _topologyAnalyzer;

		public event EventHandler<MessageReceivedEventArgs> MessageReceived;
		public event EventHandler<MessageConfirmationReceivedEventArgs> MessageConfirmationReceived;

		/// <summary>
		/// Subscribes to PlatformCreated so that every platform the manager creates afterwards gets
		/// its incoming data hooked.
		/// </summary>
		public MessageTransferService(IPlatformManager platformManager, ITopologyAnalyzer topologyAnalyzer)
			: base(platformManager)
		{
			if (platformManager == null)
			{
				_log.Error("The platform manager is null");
				throw new ArgumentNullException("platformManager");
			}

			if (topologyAnalyzer == null)
			{
				_log.Error("The topology analyzer is null");
				throw new ArgumentNullException("topologyAnalyzer");
			}

			_platformManager = platformManager;
			_topologyAnalyzer = topologyAnalyzer;
			_platformManager.PlatformCreated += PlatformManagerPlatformCreated;
			Sync.FinishInitialization();
		}

		/// <summary>
		/// Since the constructor already subscribed to PlatformCreated, platforms created once
		/// management starts are hooked.
		/// </summary>
		public void StartMessageManagement()
		{
			_platformManager.StartPlatformManagement();

			_log.Trace("Message management has been started");
		}

		/// <summary>
		/// Returns null when no route to the destination server exists or when serializing or
		/// enqueuing throws; failures are only traced.
		/// </summary>
		public SendRequest Send(IMessage message)
		{
			_log.Trace("Sending a message");

			if (message == null)
			{
				_log.Error("The message is null");
				throw new ArgumentNullException("message");
			}

			SendRequest sendRequest = null;
			IPlatform nextTierPlatform = _topologyAnalyzer.GetNextPathSegment(message.Header.DestinationAddress.Server);
			if (nextTierPlatform != null)
			{
				try
				{
					// When the next hop is itself the destination, the server address in the
					// caller's message is replaced with the platform's name.
					if (nextTierPlatform.Addresses.Any(a => a.Cmp(message.Header.DestinationAddress.Server)))
					{
						message.Header.DestinationAddress.Server = nextTierPlatform.Name;
					}

					byte[] body = message.Body as byte[];
					int messageLength = body == null ? DefaultMessageSize : DefaultMessageSize + body.Length;
					using (MemoryStream stream = new MemoryStream(messageLength))
					{
						// Extending the length before moving the position makes the reserved bytes
						// part of the stream, so Serialize writes after them.
						stream.SetLength(MaximumTagSize);
						stream.Position = MaximumTagSize;
						Serialize(message, stream);
						// The sent range runs from the position Serialize left to the stream's end
						// and excludes the reserved prefix before it.
						sendRequest = nextTierPlatform.EnqueueSendRequest(MessageTag, stream.GetBuffer(), (int) stream.Position, (int) stream.Length - (int) stream.Position, SelectConnectionType(message));
					}
					_log.Trace("The message has been sent");
				}
				catch (Exception e)
				{
					_log.Trace("Failed to send the message. Suppressing the exception: {0}", e);
				}
			}
			else
			{
				_log.Trace("The target platform is not found to send the message");
			}

			return sendRequest;
		}

		/// <summary>
		/// Validates both strings, then returns null when no route exists or enqueuing throws.
		/// </summary>
		public SendRequest ConfirmReceiving(string targetPlatformName, string messageId, ConfirmationType confirmationType)
		{
			_log.Trace("Confirming a message: Platform: {0}; Message ID: {1}", targetPlatformName, messageId);

			if (String.IsNullOrEmpty(targetPlatformName))
			{
				_log.Error("The target platform name is empty");
				throw new ArgumentException("The target platform name cannot be empty", "targetPlatformName");
			}

			if (String.IsNullOrEmpty(messageId))
			{
				_log.Error("The message ID is empty");
				throw new ArgumentException("The message ID cannot be empty", "messageId");
			}

			SendRequest request = null;
			IPlatform nextTierPlatform = _topologyAnalyzer.GetNextPathSegment(targetPlatformName);
			if (nextTierPlatform != null)
			{
				try
				{
					byte[] messageIdData = Encoding.Unicode.GetBytes(messageId);
					// Layout: byte 0 is the confirmation type, then the UTF-16 little-endian ID
					// without a byte-order mark. For ID "A1", 4 ID bytes give a 5-byte content.
					byte[] content = new byte[messageIdData.Length + 1];
					content[0] = (byte) confirmationType;
					Array.Copy(messageIdData, 0, content, 1, messageIdData.Length);
					// Any of the six connection types may carry a confirmation.
					request = nextTierPlatform.EnqueueSendRequest(ConfirmationTag, content, ConnectionType.Serial | ConnectionType.Network | ConnectionType.Modem | ConnectionType.SMS | ConnectionType.SMSRelay | ConnectionType.SMSWIS);
					_log.Trace("The message has been confirmed");
				}
				catch (Exception e)
				{
					_log.Trace("Failed to confirm the message. Suppressing the exception: {0}", e);
				}
			}
			else
			{
				_log.Trace("The target platform is not found to send the confirmation");
			}

			return request;
		}

		/// <summary>
		/// Returns each live platform's name followed by all platforms' neighbour names, with
		/// duplicates kept. Platforms disposed during the walk are skipped, and a disposed manager
		/// yields an empty list.
		/// </summary>
		public IEnumerable<string> GetAvailablePlatformNames()
		{
			_log.Trace("Retrieving available platforms' names");

			List<IPlatform> platforms;
			try
			{
				platforms = _platformManager.Platforms.ToList();
			}
			catch (ObjectDisposedException)
			{
				return new List<string>();
			}

			List<string> platformNames = platforms.Select(p =>
			                                              	{
																try
					                                              	{
						                                              	return p.Name;
					                                              	}
					                                              	catch (ObjectDisposedException)
					                                              	{
						                                              return null;
					                                              	}
			                                              	}).Where(n => n != null)
				.ToList();
			foreach (IPlatform platform in platforms)
			{
				try
				{
					platformNames.AddRange(platform.Neighbours);
				}
				catch (ObjectDisposedException)
				{
				}
			}

			_log.Trace("The platforms' names have been retrieved. Found: {0}", platformNames.Count);

			return platformNames;
		}

		public void RequestForConnection(string platformName)
		{
			_log.Trace("Requesting for connection to \"{0}\"", platformName);

			if (platformName == null)
			{
				_log.Error("The platform name is null");
				throw new ArgumentNullException("platformName");
			}

			_platformManager.RequestForConnection(platformName);

			_log.Trace("Successfully requested for connection to \"{0}\"", platformName);
		}

		/// <summary>
		/// True when the topology analyzer finds a next hop for the address.
		/// </summary>
		public bool ResolvePlatform(string platformAddress)
		{
			return _topologyAnalyzer.GetNextPathSegment(platformAddress) != null;
		}

		/// <summary>
		/// Stops hooking newly created platforms; platforms already hooked detach themselves
		/// through PlatformDisposed.
		/// </summary>
		protected override void HandleDisposing()
		{
			_platformManager.PlatformCreated -= PlatformManagerPlatformCreated;

			base.HandleDisposing();
		}

		private void PlatformManagerPlatformCreated(object sender, PlatformEventArgs e)
		{
			try
			{
				e.Platform.SubscribeToTaggedDataReceived(PlatformTaggedDataReceived);
				e.Platform.SubscribeToDisposed(PlatformDisposed);
			}
			catch (ObjectDisposedException)
			{
				// If the platform is disposed while subscribing, the disposal path runs at once to
				// remove whatever was attached.
				PlatformDisposed(e.Platform, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Runs on a separate background thread so the disposal notification does not block. The
		/// thread spins with Sleep(0), yielding its time slice, until the platform reports all
		/// spawned threads exited, and only then detaches both handlers.
		/// </summary>
		private void PlatformDisposed(object sender, EventArgs e)
		{
			IPlatform platform = (IPlatform)sender;
			string threadName = String.Format("PLATFORM FINALIZER of '{0}'", platform);
			Thread finalizer = new Thread(() =>
			                              	{
			                              		if (!platform.AllSpawnedThreadsExited)
			                              		{
			                              			_log.Trace("Platform '{0}' still has some active threads after being disposed. Waiting for them...", platform);
													while (!platform.AllSpawnedThreadsExited)
													{
														Thread.Sleep(0);
													}
			                              		}

			                              		platform.TaggedDataReceived -= PlatformTaggedDataReceived;
			                              		platform.Disposed -= PlatformDisposed;
			                              	}) {IsBackground = true, Name = threadName};
			finalizer.Start();
		}

		private void PlatformTaggedDataReceived(object sender, TaggedDataReceivedEventArgs e)
		{
			IPlatform platform = (IPlatform) sender;
			if (e.Tag.CmpCase(MessageTag))
			{
				_log.Trace("A message is received");

				try
				{
					// A message that fails to decode or checksum is logged and dropped, and no
					// event is raised.
					IMessage message = Deserialize(e.Data, e.Offset, e.Count);
					OnMessageReceived(new MessageReceivedEventArgs(message, platform.Name));
				}
				catch (Exception ex)
				{
					_log.Error("An exception is caught while decoding the received message: {0}", ex);
				}
			}
			else if (e.Tag.CmpCase(ConfirmationTag))
			{
				_log.Trace("A message confirmation is received");

				// Reverses the confirmation layout from ConfirmReceiving: first byte type,
				// remaining bytes the UTF-16 ID.
				ConfirmationType confirmationType = (ConfirmationType) e.Data[e.Offset];
				string messageId = Encoding.Unicode.GetString(e.Data, e.Offset + 1, e.Count - 1);
				try
				{
					OnMessageConfirmationReceived(new MessageConfirmationReceivedEventArgs(messageId, platform.Name, confirmationType));
				}
				catch (ObjectDisposedException ex)
				{
					_log.Error("An exception is caught while reporting a received confirmation: {0}", ex);
				}
			}
		}

		private void OnMessageReceived(MessageReceivedEventArgs e)
		{
			// Copying the delegate first means an unsubscribe between the check and the call
			// cannot cause a null invocation.
			EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void OnMessageConfirmationReceived(MessageConfirmationReceivedEventArgs e)
		{
			// Same local copy as OnMessageReceived, for the same reason.
			EventHandler<MessageConfirmationReceivedEventArgs> handler = MessageConfirmationReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
