/*
 * Builds messages stamped with this service's SourceId, which the owning service sets in its
 * constructor. Notify and broadcast messages carry no serial number, requests get a fresh GUID,
 * and a reply reuses the serial number of its request.
 */
using Sytazo.IPC.Framework;

using System;


namespace Sytazo.IPC.Network
{

	#region MessageFactory

	public class MessageFactory
	{
		#region properties

		public string SourceId { get; internal set; }

		#endregion



		#region Notify

		public Message GetNotify(string targetId, string messageId)
		{
			return GetNotify(targetId, messageId, string.Empty);
		}

		public Message GetNotify(string targetId, string messageId, string content)
		{
			return new Message(new MessageHeader(messageId, this.SourceId, targetId), content);
		}

		#endregion



		#region NotifyServer

		public Message GetNotifyServer(string messageId)
		{
			return GetNotifyServer(messageId, string.Empty);
		}

		public Message GetNotifyServer(string messageId, string content)
		{
			return GetNotify(BuildinTargetId.Server, messageId, content);
		}

		#endregion



		#region Request

		public Message GetRequest(string targetId, string messageId)
		{
			return GetRequest(targetId, messageId, string.Empty);
		}

		public Message GetRequest(string targetId, string messageId, string content)
		{
			// Each call generates a new GUID serial, and RequestAsync registers the reply handler
			// under it.
			return new Message(new MessageHeader(messageId, this.SourceId, targetId, MessageType.Request)
			{
				SerialNumber = Guid.NewGuid().ToString(),
			}, content);
		}

		#endregion



		#region RequestServer

		public Message GetRequestServer(string messageId)
		{
			return GetRequestServer(messageId, string.Empty);
		}

		public Message GetRequestServer(string messageId, string content)
		{
			return GetRequest(BuildinTargetId.Server, messageId, content);
		}

		#endregion



		#region Respond

		public Message GetRespond(Message originMessage)
		{
			return GetRespond(originMessage, string.Empty);
		}

		public Message GetRespond(Message originMessage, string content)
		{
			// The reply reverses direction: it keeps the message ID and serial number but targets
			// the requester. For example, a request from "4120" to "Server" with ID "GetTime"
			// yields a reply with ID "GetTime" from this SourceId to "4120".
			return new Message(new MessageHeader(originMessage.Header.Id, this.SourceId, originMessage.Header.SourceId, MessageType.Respond)
			{
				SerialNumber = originMessage.Header.SerialNumber,
			}, content);
		}

		#endregion



		#region Broadcast

		public Message GetBroadcast(string messageId)
		{
			return GetBroadcast(messageId, string.Empty);
		}

		public Message GetBroadcast(string messageId, string content)
		{
			// Broadcasts target AllUser; ServerService ignores TargetId for this type and sends to
			// every channel.
			return new Message(new MessageHeader(messageId, this.SourceId, BuildinTargetId.AllUser, MessageType.Broadcast), content);
		}

		#endregion
	}

	#endregion
}
