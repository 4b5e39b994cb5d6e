using Sytazo.IPC.Network;

using System;


namespace Sytazo.IPC
{

	#region ErrorEventArgs

	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(ErrorType errorType, Message message, Exception exception)
		{
			this.ErrorType = errorType;
			this.Message = message;
			this.Exception = exception;
		}

		public ErrorType ErrorType { get; }

		public Message Message { get; }

		public Exception Exception { get; }
	}

	#endregion
}
