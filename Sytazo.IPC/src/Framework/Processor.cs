/*
 * Base handler. Process runs ProcessOverride and discards any exception, so one failing handler
 * cannot break dispatch; Respond is not guarded and defaults to null.
 */
using Sytazo.IPC.Network;

using System;


namespace Sytazo.IPC.Framework
{

	public abstract class Processor
	{
		public void Process(Message message)
		{
			try { this.ProcessOverride(message); }
			catch (Exception) { }
		}

		public Message Respond(Message message)
		{
			return this.RespondOverride(message);
		}



		protected virtual void ProcessOverride(Message message)
		{
		}

		protected virtual Message RespondOverride(Message message)
		{
			return null;
		}
	}
}
