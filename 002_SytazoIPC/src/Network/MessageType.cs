namespace Sytazo.IPC.Network
{

	#region MessageType

	public enum MessageType
	{
		Notify,
		Request,
		Respond,
		Broadcast,
	}

	#endregion
}
