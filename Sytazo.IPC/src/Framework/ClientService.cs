/*
 * Client end of the duplex link. Start opens a DuplexServiceProxy whose callback feeds server
 * pushes into ClientObserver, announces this client's source ID to the server and turns on the
 * dispatcher; Stop reverses this. Outgoing messages are serialized and sent through the shared
 * Worker queue, so failures of the queued send arrive as ErrorOccurred events. Incoming messages
 * are handled by the Process overrides through processors registered by message ID or serial
 * number.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Sytazo.IPC.Network;

using Message = Sytazo.IPC.Network.Message;


namespace Sytazo.IPC.Framework
{

	public class ClientService : ServiceBase
	{
		#region field

		DuplexServiceProxy _proxy;

		#endregion



		#region proto

		private protected IObserver Observer { get; set; }

		#endregion



		#region ctor

		public ClientService(string id = null)
		{
			// Without an ID the process ID is used, so process 4120 sends as "4120". This becomes
			// the SourceId of every message the factory builds and the ID the server files this
			// client's callback under.
			this.MessageFactory.SourceId = string.IsNullOrEmpty(id) ? System.Diagnostics.Process.GetCurrentProcess().Id.ToString() : id;
			this.Observer = new ClientObserver(this.Managers);
		}

		#endregion



		#region public API

		public override void Start(Uri address)
		{
			this.Start(address, new System.ServiceModel.NetTcpBinding
			{
				ReliableSession = { Enabled = true },
			});
		}

		public void Start(Uri address, Binding binding)
		{
			// Calling Start again while a proxy exists does nothing.
			if (_proxy != null) return;

			_proxy = new DuplexServiceProxy(new System.ServiceModel.InstanceContext(new DuplexCallback(this.Observer)),
				binding,
				new EndpointAddress(address));
			_proxy.Connect(this.MessageFactory.SourceId);
			this.Managers.Dispatcher.IsWorking = true;
		}

		public ServiceState State => _proxy.GetServiceState();
		
		public override void Stop()
		{
			if (_proxy == null) return;

			// Any failure during the graceful disconnect falls back to Abort, and the finally
			// block clears the proxy and stops the dispatcher so that Start can run again.
			try
			{
				_proxy.Disconnect(this.MessageFactory.SourceId);
				_proxy.Close();
			}
			catch (Exception)
			{ _proxy.Abort(); }
			finally
			{
				_proxy = null;
				this.Managers.Dispatcher.IsWorking = false;
			}
		}

		public override void SendAsync(Message message)
		{
			if (message == null) throw new ArgumentNullException();
			if (_proxy == null)
			{
				throw new CommunicationException("can not chat before Connect");
			}
			// A missing proxy throws, but a proxy that is not open is reported through
			// ErrorOccurred and the message is dropped.
			if (_proxy.State != System.ServiceModel.CommunicationState.Opened)
			{
				this.OnErrorOccurred(new ErrorEventArgs(ErrorType.SendMessageError, message, new InvalidOperationException($"State != CommunicationState.Opened. State is {_proxy.State}")));
				return;
			}

			this.SendInner(message);
		}

		public override void RequestAsync(Message message, Action<Message> respondAction)
		{
			if (message == null) throw new ArgumentNullException();
			if (message.Header.Type != MessageType.Request) throw new InvalidOperationException();
			if (string.IsNullOrEmpty(message.Header.SerialNumber)) throw new ArgumentNullException("SerialNumber");
			if (_proxy == null) throw new InvalidOperationException("must Start first before SendMessage.");
			if (_proxy.State != CommunicationState.Opened) throw new InvalidOperationException("must Start first before SendMessage.");

			// The reply callback is stored in Responders under the request's serial number before
			// the message is queued.
			this.Managers.Responders.RegisterProcessor(message.Header.SerialNumber, new NotifyProcessor(respondAction));
			this.SendInner(message);
		}

		#endregion



		#region private method

		void SendInner(Message message)
		{
			this.Worker.InsertWorkItem(message, m =>
			{
				try { _proxy.SendMessage(m.ToJson()); }
				catch (Exception ex) { this.OnErrorOccurred(new ErrorEventArgs(ErrorType.SendMessageError, m, ex)); }
			});
		}

		#endregion



		#region service proto

		protected override void ProcessNotify(Message message)
		{
			this.Managers.Processors
				.GetProcessor(message.Header.Id)?
				.Process(message);
		}

		/// <summary>
		/// Answers with the result of the responder registered for the message ID. If there is no
		/// responder or it returns null, an empty reply is sent, which GetRespond addresses back to
		/// the requester with the same serial number.
		/// </summary>
		protected override void ProcessRequest(Message message)
		{
			var respond = this.Managers.Processors
				.GetProcessor(message.Header.Id)?
				.Respond(message)
				?? this.MessageFactory.GetRespond(message);
			this.SendAsync(respond);
		}

		protected override void ProcessRespond(Message message)
		{
			this.Managers.Processors
				.RemoveProcessor(message.Header.SerialNumber)?
				.Process(message);
		}

		protected override void ProcessBroadcast(Message message)
		{
			this.Managers.Processors
				.GetProcessor(message.Header.Id)?
				.Process(message);
		}

		#endregion
	}
}
