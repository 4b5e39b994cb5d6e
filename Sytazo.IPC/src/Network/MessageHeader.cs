/*
 * Routing data of a message: type, message ID, source, target and serial number. The public
 * constructors require non-empty message, source and target IDs and store a null serial as empty;
 * only SerialNumber can change after construction.
 */
using Newtonsoft.Json;

using System;


namespace Sytazo.IPC.Network
{

	#region MessageHeader
	[JsonObject(MemberSerialization.OptIn)]
	public sealed class MessageHeader
	{
		#region properties

		[JsonProperty]
		public MessageType Type { get; private set; }

		[JsonProperty]
		public string Id { get; private set; }

		[JsonProperty]
		public string SourceId { get; private set; }

		[JsonProperty]
		public string TargetId { get; private set; }

		[JsonProperty]
		public string SerialNumber { get; set; }

		#endregion



		#region ctor

		private MessageHeader()
		{
		}

		/// <summary>
		/// The three-argument form defaults to Notify, as ServerObserver's connect notices use it.
		/// </summary>
		public MessageHeader(string messageId, string sourceId, string targetId) : this(messageId, sourceId, targetId, MessageType.Notify)
		{
		}

		public MessageHeader(string messageId, string sourceId, string targetId, MessageType type) : this(messageId, sourceId, targetId, type, null)
		{
		}

		public MessageHeader(string messageId, string sourceId, string targetId, MessageType type, string serialNumber)
		{
			if (string.IsNullOrEmpty(messageId)) throw new ArgumentNullException("messageId");
			if (string.IsNullOrEmpty(sourceId)) throw new ArgumentNullException("sourceId");
			if (string.IsNullOrEmpty(targetId)) throw new ArgumentNullException("targetId");
			if (serialNumber == null) serialNumber = string.Empty;

			this.Type = type;
			this.Id = messageId;
			this.SourceId = sourceId;
			this.TargetId = targetId;
			this.SerialNumber = serialNumber;
		}

		#endregion



		#region public API

		public MessageHeader Clone()
		{
			// Copies every field, including the serial number, into a new header.
			return new MessageHeader(this.Id, this.SourceId, this.TargetId, this.Type, this.SerialNumber);
		}

		public override string ToString()
		{
			return this.ToJson();
		}

		#endregion
	}

	#endregion
}
