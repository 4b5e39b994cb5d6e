/*
 * Lists the error categories that services report through ErrorEventArgs.
 */
using Sytazo.IPC.Network;


namespace Sytazo.IPC
{
	#region ErrorType

	public enum ErrorType
	{
		Unknow,
		ProcessorError,
		SendMessageError,
	}

	#endregion
}
