/*
 * Server end of the duplex link. Start hosts DuplexService on the given address. During Connect,
 * each client session finds this service's observer through the static ServerObservers map keyed
 * by host, which keeps several servers in one process apart. Outgoing messages are routed by type
 * to one client or to every connected channel and sent through the Worker queue. Notify messages
 * for other targets and all broadcasts are relayed onward, so the server acts as the hub between
 * clients.
 */
using Sytazo.IPC.Network;

using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ServiceModel.Channels;

using Message = Sytazo.IPC.Network.Message;


namespace Sytazo.IPC.Framework
{
	public class ServerService : ServiceBase
	{
		#region static

		/// <summary>
		/// Filled by the Host setter; DuplexService reads it during Connect to pick the observer
		/// for its host.
		/// </summary>
		internal static readonly ConcurrentDictionary<ServiceHostBase, ServerObserver> ServerObservers = new ConcurrentDictionary<ServiceHostBase, ServerObserver>();

		#endregion



		#region field

		ServiceHost _host;

		#endregion



		#region proto

		ServerObserver Observer { get; set; }

		#endregion



		#region ctor

		public ServerService(string id = null)
		{
			// Defaults to the Server target ID, so clients that address BuildinTargetId.Server
			// reach this service.
			MessageFactory.SourceId = string.IsNullOrEmpty(id) ? BuildinTargetId.Server : id;
			this.Observer = new ServerObserver(this.Managers);
			// The process-wide fallback observer is whichever ServerService was constructed last.
			Observers.Server = this.Observer;
			// Send failures inside ChannelManager.ReplyMessage surface as this service's
			// ErrorOccurred.
			this.Managers.Channels.ReplyFailed += (sender, e) => this.OnErrorOccurred(e);
		}

		#endregion



		#region other props

		ServiceHost Host
		{
			get
			{
				return _host;
			}
			set
			{
				_host = value;
				if (value != null)
					ServerObservers[value] = this.Observer;
			}
		}

		#endregion



		#region public property

		public List<string> ClientIDs => this.Managers.Channels.ChannelIDs;

		#endregion



		#region public API

		public override void Start(Uri address)
		{
			this.Start(address, new NetTcpBinding
			{
				ReliableSession = { Enabled = true },
			});
		}

		public void Start(Uri address, Binding binding)
		{
			if (this.Host != null) return;
			this.Host = new ServiceHost(typeof(DuplexService), address);
			this.Host.AddServiceEndpoint(typeof(IDuplexService), binding, address);
			this.Host.Open();
			this.Managers.Dispatcher.IsWorking = true;
		}

		public override void Stop()
		{
			if (this.Host == null) return;
			this.Host.Abort();
			this.Host.Close();
			this.Host = null;
			this.Managers.Dispatcher.IsWorking = false;
		}

		public override void SendAsync(Message message)
		{
			if (message == null) throw new ArgumentNullException("message");
			if (this.Host == null) throw new InvalidOperationException("must Start first before SendMessage.");
			// If the host is not open, the message is dropped silently, with no error event.
			if (this.Host.State != CommunicationState.Opened) return;

			this.SendInner(message);
		}

		public override void RequestAsync(Message message, Action<Message> respondAction)
		{
			if (message == null) throw new ArgumentNullException();
			if (message.Header.Type != MessageType.Request) throw new InvalidOperationException();
			if (string.IsNullOrEmpty(message.Header.SerialNumber)) throw new ArgumentNullException("SerialNumber");
			if (this.Host == null) throw new InvalidOperationException("must Start first before SendMessage.");
			if (this.Host.State != CommunicationState.Opened) return;

			this.Managers.Responders
				.RegisterProcessor(message.Header.SerialNumber,
				new NotifyProcessor(respondAction));
			this.SendInner(message);
		}

		#endregion



		#region private method

		void SendInner(Message message)
		{
			if (message == null) return;
			// ネットワークとかで落ちないようにキューに入れて非同期で投げる

			var channelIDs = new List<string>();
			// Point-to-point types go only to TargetId, a broadcast takes a snapshot of all
			// channel IDs at this moment, and any other type is dropped.
			switch (message.Header.Type)
			{
				case MessageType.Notify:
				case MessageType.Request:
				case MessageType.Respond:
					channelIDs.Add(message.Header.TargetId);
					break;
				case MessageType.Broadcast:
					channelIDs.AddRange(this.Managers.Channels.ChannelIDs);
					break;
				default:
					return;
			}

			foreach (var channelID in channelIDs)
			{
				// Each channel gets its own work item with its own captured channelID, so a
				// failure removes only that client and reports the error with the message.
				this.Worker.InsertWorkItem(message, m =>
				{
					try { this.Managers.Channels.GetChannel(channelID)?.ReplyMessage(m.ToJson()); ; }
					catch (Exception ex)
					{
						this.Managers.Channels.RemoveChannel(channelID);
						this.OnErrorOccurred(new ErrorEventArgs(ErrorType.SendMessageError, m, ex));
					}
				});
			}
		}

		#endregion



		#region procotected method
		
		protected override void ProcessNotify(Message message)
		{
			// Messages for the server are handled locally by message ID; those for any other
			// target are relayed unchanged to that client.
			if (message.Header.TargetId == BuildinTargetId.Server)
			{
				this.Managers.Processors
					.GetProcessor(message.Header.Id)?
					.Process(message);
			}
			else
			{
				this.SendAsync(message);
			}
		}

		protected override void ProcessRequest(Message message)
		{
			if (message.Header.TargetId == BuildinTargetId.Server)
			{
				// An empty reply is used when no responder exists or the responder returns null.
				var respond =
					(this.Managers.Processors
						.GetProcessor(message.Header.Id)?
						.Respond(message))
					?? this.MessageFactory.GetRespond(message);
				this.SendAsync(respond);
			}
		}

		protected override void ProcessRespond(Message message)
		{
			this.Managers.Processors
				.RemoveProcessor(message.Header.SerialNumber)?
				.Process(message);
		}

		protected override void ProcessBroadcast(Message message)
		{
			// Each broadcast is handled locally first and then sent to every connected channel,
			// the sender included.
			this.Managers.Processors
				.GetProcessor(message.Header.Id)?
				.Process(message);
			this.SendAsync(message);
		}

		#endregion
	}
}
