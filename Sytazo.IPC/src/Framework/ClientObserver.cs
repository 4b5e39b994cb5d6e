/*
 * Client-side observer: each JSON string the server pushes back is deserialized into a Message and
 * queued on the dispatcher, while connect and disconnect notices are not acted on here.
 */
using System;

using Sytazo.IPC.Network;


namespace Sytazo.IPC.Framework
{

	class ClientObserver : IObserver
	{
		readonly Managers _managers;



		public ClientObserver(Managers managers)
		{
			if (managers == null) throw new ArgumentNullException("managers");
			_managers = managers;
		}



		public void OnConnect(string clientID, IDuplexCallback callback)
		{
		}

		public void OnDisconnect(string clientID)
		{
		}

		public void OnReceiveMessage(string message)
		{
			if (string.IsNullOrEmpty(message)) return;
			var msg = message.ToObject<Message>();

			_managers.Dispatcher.PushMessage(msg);
		}
	}

}
