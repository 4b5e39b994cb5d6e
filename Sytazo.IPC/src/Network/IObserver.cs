/*
 * Receives client connect, disconnect and message events; OnConnect also passes that client's
 * callback channel.
 */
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
