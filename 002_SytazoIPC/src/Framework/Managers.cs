namespace Sytazo.IPC.Framework
{

	internal class Managers
	{
		public ChannelManager Channels { get; }
		public ProcessorManager Inspectors { get; }
		public ProcessorManager Processors { get; }
		public MessageDispatcher Dispatcher { get; }



		public Managers()
		{
			this.Channels = new ChannelManager();
			this.Inspectors = new ProcessorManager();
			this.Processors = new ProcessorManager();
			this.Dispatcher = new MessageDispatcher();
		}
	}
}
