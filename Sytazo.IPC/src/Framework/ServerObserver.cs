/*
 * Server-side observer: client connects and disconnects update ChannelManager. Its insert and
 * remove events become Notify messages with ID Connect or Disconnect, whose source and content are
 * the client ID and whose target is Server; these are queued on the dispatcher like any received
 * message.
 */
using System;

using Sytazo.IPC.Network;


namespace Sytazo.IPC.Framework
{
	class ServerObserver : IObserver
	{
		readonly Managers _managers;

		public ServerObserver(Managers managers)
		{
			if (managers == null) throw new ArgumentNullException("managers");
			_managers = managers;

			_managers.Channels.ChannelRemoved += this.Instance_ChannelRemoved;
			_managers.Channels.ChannelInserted += this.Instance_ChannelInserted;
		}



		public void OnConnect(string clientID, IDuplexCallback callback)
		{
			_managers.Channels.InsertChannel(clientID, callback);
		}

		public void OnDisconnect(string clientID)
		{
			_managers.Channels.RemoveChannel(clientID);
		}

		public void OnReceiveMessage(string message)
		{
			// Empty payloads are ignored; any other payload is deserialized from JSON and queued.
			if (string.IsNullOrEmpty(message)) return;
			var msg = message.ToObject<Message>();

			_managers.Dispatcher.PushMessage(msg);
		}

		void Instance_ChannelRemoved(object sender, string clientID)
		{
			var msg = new Message(
				new MessageHeader(BuildinMessageId.Disconnect, clientID, BuildinTargetId.Server),
				clientID);
			_managers.Dispatcher.PushMessage(msg);
		}

		void Instance_ChannelInserted(object sender, string clientID)
		{
			var msg = new Message(
				new MessageHeader(BuildinMessageId.Connect, clientID, BuildinTargetId.Server),
				clientID);
			_managers.Dispatcher.PushMessage(msg);
		}
	}
}
