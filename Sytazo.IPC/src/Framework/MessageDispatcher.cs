/*
 * Queues incoming messages on its own worker and runs each one through ProcessAction, which
 * ServiceBase sets to its ProcessMessage. The worker starts stopped; the services switch IsWorking
 * on in Start and off in Stop. Dispatch hands each message to the subclass's routing.
 */
using Sytazo.IPC.Network;

using System;


namespace Sytazo.IPC.Framework
{
	internal abstract class MessageDispatcher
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

		/// <summary>The factory of the service that owns this dispatcher; it builds the replies.</summary>
		public MessageFactory MessageFactory { get; set; }

		public bool IsWorking { get { return _worker.IsWorking; } set { _worker.IsWorking = value; } }



		public void PushMessage(Message message)
		{
			if (message == null) throw new ArgumentNullException("message");
			_worker.InsertWorkItem(message, ProcessAction);
		}

		public void Dispatch(Message message)
		{
			this.ProcessorDispatch(message);
		}

		protected abstract void ProcessorDispatch(Message message);
	}
}
