/*
 * Enumerates message kinds; the explicit values fix each kind's integer representation.
 */
namespace Sytazo.IPC.Network
{

	#region MessageType

	public enum MessageType
	{
		Notify = 0,
		Request = 1,
		Respond = 2,
		Broadcast = 3,
	}

	#endregion
}
