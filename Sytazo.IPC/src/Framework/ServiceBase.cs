/*
 * Shared core of the client and server services. The constructor creates the MessageFactory before
 * Managers, because Managers copies the factory into the dispatcher, and then points the
 * dispatcher at ProcessMessage. Applications register inspectors, which see every message, and
 * processors or responders keyed by message ID; subclasses supply the transport and the four
 * per-type handlers.
 */
using System;

using Sytazo.IPC.Network;

using Message = Sytazo.IPC.Network.Message;


namespace Sytazo.IPC.Framework
{

	public abstract class ServiceBase
	{
		#region proto

		internal readonly Managers Managers;

		#endregion



		#region publich event

		public event EventHandler<ErrorEventArgs> ErrorOccurred;

		#endregion



		#region ctor

		protected ServiceBase()
		{
			this.MessageFactory = new MessageFactory();
			this.Managers = new Managers(this);
			this.Worker = new QueueWorker<Message>();

			this.Managers.Dispatcher.ProcessAction = this.ProcessMessage;
		}

		#endregion



		#region public property

		internal readonly QueueWorker<Message> Worker;

		public MessageFactory MessageFactory { get; private set; }

		#endregion



		#region abstract method

		public abstract void Start(Uri address);

		public abstract void Stop();

		public abstract void SendAsync(Message message);

		public abstract void RequestAsync(Message message, Action<Message> respondAction);



		protected abstract void ProcessNotify(Message message);
		protected abstract void ProcessRequest(Message message);
		protected abstract void ProcessRespond(Message message);
		protected abstract void ProcessBroadcast(Message message);

		#endregion



		#region public API

		public void RegisterInspector(string inspectorId, Framework.Processor processor)
		{
			this.Managers.Inspectors.RegisterProcessor(inspectorId, processor);
		}

		public void RegisterInspector(string inspectorId, Action<Message> action)
		{
			this.Managers.Inspectors.RegisterProcessor(inspectorId, new NotifyProcessor(action));
		}

		public void RegisterProcessor(string processorId, Framework.Processor processor)
		{
			this.Managers.Processors.RegisterProcessor(processorId, processor);
		}

		public void RegisterProcessor(string processorId, Action<Message> action)
		{
			this.Managers.Processors.RegisterProcessor(processorId, new NotifyProcessor(action));
		}

		/// <summary>
		/// Responders share the Processors registry with plain processors, so one ID holds only one
		/// kind and the later registration wins.
		/// </summary>
		public void RegisterResponder(string responderId, Func<Message, Message> func)
		{
			this.Managers.Processors.RegisterProcessor(responderId, new RespondProcessor(func));
		}

		#endregion



		#region protected methoid

		protected void OnErrorOccurred(ErrorEventArgs e)
		{
			this.ErrorOccurred?.Invoke(this, e);
		}

		/// <summary>
		/// Inspectors run first on every message, each one guarded by Processor.Process. The
		/// dispatcher then routes the message, and an exception from routing or from a responder is
		/// reported as ProcessorError instead of escaping the worker.
		/// </summary>
		protected void ProcessMessage(Message message)
		{
			foreach (var item in this.Managers.Inspectors.Processors)
				item.Process(message);

			try { this.Managers.Dispatcher.Dispatch(message); }
			catch (Exception ex) { this.OnErrorOccurred(new ErrorEventArgs(ErrorType.ProcessorError, message, ex)); }
		}

		#endregion
	}
}
