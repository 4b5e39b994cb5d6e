/*
 * A message is a header plus string content, serialized with Newtonsoft.Json; opt-in mode puts
 * only the two JsonProperty members into the JSON.
 */
using Newtonsoft.Json;

using System;


namespace Sytazo.IPC.Network
{

	#region Message
	[JsonObject(MemberSerialization.OptIn)]
	public sealed class Message
	{
		#region properties

		[JsonProperty]
		public MessageHeader Header { get;  private set; }

		[JsonProperty]
		public string Content { get;  private set; }

		#endregion



		#region ctor

		private Message()
		{
		}

		public Message(MessageHeader header) : this(header, string.Empty)
		{
		}

		public Message(MessageHeader header, string content)
		{
			if (header == null) throw new ArgumentNullException("header");
			// Null content is stored as an empty string.
			if (content == null) content = string.Empty;

			this.Header = header;
			this.Content = content;
		}

		#endregion



		#region public API

		public Message Clone()
		{
			// The header is rebuilt, while the content string is shared.
			return new Message(this.Header.Clone(), this.Content);
		}

		public override string ToString()
		{
			return this.ToJson();
		}

		#endregion
	}

	#endregion
}
