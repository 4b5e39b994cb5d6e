/*
 * WCF service object, created once per client session and callable concurrently. Connect binds the
 * session to the observer registered for the hosting ServiceHost, falls back to the global one,
 * and hands over the caller's callback channel; later SendMessage and Disconnect calls in the same
 * session reuse that observer.
 */
using Sytazo.IPC.Framework;

using System;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;


namespace Sytazo.IPC.Network
{

	#region DuplexService

	[System.ServiceModel.ServiceBehavior(
		InstanceContextMode = System.ServiceModel.InstanceContextMode.PerSession,
		ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple,
		UseSynchronizationContext = false)]
	class DuplexService : IDuplexService
	{
		IObserver Observer { get; set; }



		public void Connect(string clientID)
		{
			var host = OperationContext.Current.Host;
			ServerObserver observer;
			if (ServerService.ServerObservers.TryGetValue(host, out observer))
				this.Observer = observer;
			else
				this.Observer = Observers.Server;

			this.Observer.OnConnect(clientID, OperationContext.Current.GetCallbackChannel<IDuplexCallback>());
		}

		public void SendMessage(string message)
		{
			this.Observer.OnReceiveMessage(message);
		}

		public void Disconnect(string clientID)
		{
			this.Observer.OnDisconnect(clientID);
		}
	}

	#endregion
}
