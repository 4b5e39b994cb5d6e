using System;
using System.Collections.Concurrent;


namespace Sytazo.IPC
{

	/// <summary>
	/// 任务队列处理器 - 用于在独立线程中按顺序处理任务
	/// 保证消息的顺序性，避免事件回调被复杂化
	/// </summary>
	internal class QueueWorker<T>
	{
		/// <summary>
		/// Each entry pairs an item with the action that will run on it on the worker thread.
		/// </summary>
		readonly BlockingCollection<Tuple<T, Action<T>>> _queue;



		#region ctor / dtor

		public QueueWorker()
		{
			// One consumer thread reads this unbounded queue, so actions run one at a time in the
			// order they were inserted.
			_queue = new BlockingCollection<Tuple<T, Action<T>>>();

			new System.Threading.Thread(() =>
			{
				foreach (var item in _queue.GetConsumingEnumerable())
				{
					// Items already queued are still taken off but skipped while IsWorking is
					// false, so clearing it discards pending work rather than pausing it.
					if (this.IsWorking == false) continue;

					// Any exception from an action is swallowed so one failing item cannot end
					// the only consumer thread and stall every later item.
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
			// While not working, new items are dropped silently instead of queued.
			if (this.IsWorking == false) return;

			_queue.TryAdd(new Tuple<T, Action<T>>(obj, action));
		}

		#endregion
	}
}
