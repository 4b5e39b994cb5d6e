/*
 * Holds a service's registries and its dispatcher: channels, plus separate ProcessorManagers for
 * inspectors, processors and responders. The dispatcher kind depends on whether the owning service
 * is a ClientService, and the service's MessageFactory must already exist because it is copied in.
 */
namespace Sytazo.IPC.Framework
{

	internal class Managers
	{
		public ChannelManager Channels { get; }
		public ProcessorManager Inspectors { get; }
		public ProcessorManager Processors { get; }
		public ProcessorManager Responders { get; }
		public MessageDispatcher Dispatcher { get; }



		public Managers(ServiceBase service)
		{
			this.Channels = new ChannelManager();
			this.Inspectors = new ProcessorManager();
			this.Processors = new ProcessorManager();
			this.Responders = new ProcessorManager();
			this.Dispatcher = service is ClientService client
				? new ClientDispatcher(client, this.Processors, this.Responders)
				: new ServerDispatcher(this.Channels, this.Processors, this.Responders);
			this.Dispatcher.MessageFactory = service.MessageFactory;
		}
	}
}
