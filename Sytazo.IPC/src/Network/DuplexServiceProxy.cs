/*
 * Client proxy for IDuplexService built on DuplexClientBase; each operation is forwarded to the
 * WCF channel, and the callback instance comes from the InstanceContext passed to the constructor.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;


namespace Sytazo.IPC.Network
{
	class DuplexServiceProxy : DuplexClientBase<IDuplexService>, IDuplexService
	{
		public DuplexServiceProxy(InstanceContext context, Binding binding, EndpointAddress address) : base(context, binding, address)
		{
		}



		public void Connect(string clientID)
		{
			Channel.Connect(clientID);
		}

		public void SendMessage(string message)
		{
			Channel.SendMessage(message);
		}

		public void Disconnect(string clientID)
		{
			Channel.Disconnect(clientID);
		}
	}
}
