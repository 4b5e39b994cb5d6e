/*
 * Maps WCF CommunicationState one to one onto the library's ServiceState, with None for any
 * unlisted value. The proxy overload also returns None for a null proxy, which lets
 * ClientService.State be read before Start or after Stop.
 */
using Sytazo.IPC.Network;

using System.ServiceModel;
using System.ServiceModel.Dispatcher;


namespace Sytazo.IPC.Framework
{
	static class ServiceStateUtil
	{
		public static ServiceState GetServiceState(this CommunicationState state)
		{
			switch (state)
			{
				case CommunicationState.Created:
					return ServiceState.Created;
				case CommunicationState.Opening:
					return ServiceState.Opening;
				case CommunicationState.Opened:
					return ServiceState.Opened;
				case CommunicationState.Closing:
					return ServiceState.Closing;
				case CommunicationState.Closed:
					return ServiceState.Closed;
				case CommunicationState.Faulted:
					return ServiceState.Faulted;
				default:
					return ServiceState.None;
			}
		}

		public static ServiceState GetServiceState(this DuplexServiceProxy proxy)
		{
			if(proxy == null)
			{
				return ServiceState.None;
			}
			return GetServiceState(proxy.State);
		}
	}
}
