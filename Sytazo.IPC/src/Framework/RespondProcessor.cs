/*
 * Wraps a caller-supplied delegate as a Processor, so each message passed to RespondOverride is
 * answered by that delegate's return value.
 */
using Sytazo.IPC.Network;

using System;


namespace Sytazo.IPC.Framework
{

	public class RespondProcessor : Processor
	{
		readonly Func<Message, Message> _respondAction;

		public RespondProcessor(Func<Message, Message> respondAction)
		{
			// Rejecting null here lets RespondOverride invoke the delegate without checking it.
			if (respondAction == null) throw new ArgumentNullException();
			_respondAction = respondAction;
		}

		protected override Message RespondOverride(Message message)
		{
			return _respondAction.Invoke(message);
		}
	}
}
