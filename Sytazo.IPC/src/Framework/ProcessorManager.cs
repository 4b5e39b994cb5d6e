/*
 * Thread-safe registry of processors keyed by string ID, used both for message IDs and for request
 * serial numbers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;


namespace Sytazo.IPC.Framework
{

	internal class ProcessorManager
	{
		readonly ConcurrentDictionary<string, Processor> _processors;



		public ProcessorManager()
		{
			_processors = new ConcurrentDictionary<string, Processor>();
		}

		public List<Processor> Processors => _processors.Values.ToList();



		public void RegisterProcessor(string processorId, Processor processor)
		{
			if (string.IsNullOrEmpty(processorId)) throw new ArgumentNullException("processorId");
			if (processor == null) throw new ArgumentNullException("processor");
			// Registering an ID that already exists replaces the old processor.
			this.RemoveProcessor(processorId);
			_processors.TryAdd(processorId, processor);
		}

		public Processor GetProcessor(string processorId)
		{
			// Null or empty IDs throw here, whereas ChannelManager returns null for them.
			if (string.IsNullOrEmpty(processorId)) throw new ArgumentNullException("processorId");
			Processor processor;
			if (_processors.TryGetValue(processorId, out processor) == false) return null;

			return processor;
		}

		/// <summary>
		/// Returns the removed processor, or null when the ID was absent, so a caller can take a
		/// one-shot handler out and run it in a single step.
		/// </summary>
		public Processor RemoveProcessor(string processorId)
		{
			if (string.IsNullOrEmpty(processorId)) throw new ArgumentNullException("processorId");
			Processor output;
			_processors.TryRemove(processorId, out output);
			return output;
		}
	}
}
