using System;


namespace Sytazo.IPC.Network
{

	#region IObserver

	public interface IObserver
	{
		void OnConnect(string clientID, IDuplexCallback callback);
		void OnDisconnect(string clientID);
		void OnReceiveMessage(string message);
	}

	#endregion
}
