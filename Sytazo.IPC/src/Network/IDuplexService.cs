/*
 * Declares a sessionful duplex WCF contract that calls clients back through IDuplexCallback; every
 * operation is one-way.
 */
using System.ServiceModel;


namespace Sytazo.IPC.Network
{
	#region IDuplexService

	[ServiceContract(
		SessionMode = SessionMode.Required,
		CallbackContract = typeof(IDuplexCallback))]
	public interface IDuplexService
	{
		/// <summary>
		/// Only Connect can start the session, so it must come before SendMessage; Disconnect ends
		/// the session.
		/// </summary>
		[OperationContract(IsOneWay = true, IsInitiating = true, IsTerminating = false)]
		void Connect(string clientID);
		[OperationContract(IsOneWay = true, IsInitiating = false, IsTerminating = false)]
		void SendMessage(string message);
		[OperationContract(IsOneWay = true, IsInitiating = false, IsTerminating = true)]
		void Disconnect(string clientID);
	}

	#endregion
}
