/*
 * Declares the one-way WCF callback a service uses to push string messages to clients.
 */
using System.ServiceModel;


namespace Sytazo.IPC.Network
{
	#region IDuplexCallback

	[ServiceContract]
	public interface IDuplexCallback
	{
		[OperationContract(IsOneWay = true)]
		void ReplyMessage(string message);
	}

	#endregion
}
