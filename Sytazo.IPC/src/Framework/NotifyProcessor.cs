/*
 * Wraps a delegate as a Processor that handles messages without replying; calling Respond on it
 * yields null through the base default.
 */
using Sytazo.IPC.Network;

using System;


namespace Sytazo.IPC.Framework
{

	public class NotifyProcessor : Processor
	{
		readonly Action<Message> _processAction;

		public NotifyProcessor(Action<Message> processAction)
		{
			if (processAction == null) throw new ArgumentNullException();
			_processAction = processAction;
		}

		protected override void ProcessOverride(Message message)
		{
			_processAction.Invoke(message);
		}
	}
}
