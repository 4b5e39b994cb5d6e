using System.ServiceModel;


namespace Sytazo.IPC.Network
{
	#region IDuplexCallback

	public interface IDuplexCallback
	{
		[OperationContract(IsOneWay = true)]
		void ReplyMessage(string message);
	}

	#endregion
}
