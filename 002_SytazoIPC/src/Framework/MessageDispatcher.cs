using Sytazo.IPC.Network;

using System;


namespace Sytazo.IPC.Framework
{
	internal class MessageDispatcher
	{
		readonly QueueWorker<Message> _worker;



		public MessageDispatcher()
		{
			_worker = new QueueWorker<Message>
			{
				IsWorking = false,
			};
		}



		public Action<Message> ProcessAction { get; set; }

		public bool IsWorking { get { return _worker.IsWorking; } set { _worker.IsWorking = value; } }



		public void PushMessage(Message message)
		{
			if (message == null) throw new ArgumentNullException("message");
			_worker.InsertWorkItem(message, ProcessAction);
		}
	}
}
