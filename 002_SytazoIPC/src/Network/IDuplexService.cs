using System.ServiceModel;


namespace Sytazo.IPC.Network
{
	#region IDuplexService

	[ServiceContract(
		SessionMode = SessionMode.Required,
		CallbackContract = typeof(IDuplexCallback))]
	public interface IDuplexService
	{
		[OperationContract(IsOneWay = true)]
		void Connect(string clientID);
		[OperationContract(IsOneWay = true)]
		void SendMessage(string message);
		[OperationContract(IsOneWay = true)]
		void Disconnect(string clientID);
	}

	#endregion
}
