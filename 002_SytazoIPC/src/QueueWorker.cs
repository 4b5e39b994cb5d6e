using System;
using System.Collections.Concurrent;


namespace Sytazo.IPC
{

	internal class QueueWorker<T>
	{
		readonly BlockingCollection<Tuple<T, Action<T>>> _queue;



		#region ctor / dtor

		public QueueWorker()
		{
			_queue = new BlockingCollection<Tuple<T, Action<T>>>();

			new System.Threading.Thread(() =>
			{
				foreach (var item in _queue.GetConsumingEnumerable())
				{
					if (this.IsWorking == false) continue;

					try
					{ item.Item2.Invoke(item.Item1); }
					catch (Exception)
					{ }
				}
			})
			{ IsBackground = true}.Start();

			this.IsWorking = true;
		}

		#endregion



		#region public property

		public bool IsWorking { get; set; }

		#endregion



		#region public API

		public void InsertWorkItem(T obj, Action<T> action)
		{
			if (obj == null) throw new ArgumentNullException("obj");
			if (action == null) throw new ArgumentNullException("action");
			if (this.IsWorking == false) return;

			_queue.TryAdd(new Tuple<T, Action<T>>(obj, action));
		}

		#endregion
	}
}
