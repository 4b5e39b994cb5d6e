/*
 * Client-side WCF callback: each string the server pushes is passed to the observer, and calls are
 * not marshalled onto a synchronization context.
 */
using System;


namespace Sytazo.IPC.Network
{

	#region DuplexCallback

	[System.ServiceModel.CallbackBehavior(UseSynchronizationContext = false)]
	class DuplexCallback : IDuplexCallback
	{
		public DuplexCallback(IObserver observer)
		{
			this.Observer = observer;
		}

		IObserver Observer { get; }



		public void ReplyMessage(string message)
		{
			this.Observer.OnReceiveMessage(message);
		}
	}

	#endregion
}
