/*
 * Routes editing-mode input to one of several wrapped operations, chosen by the element under the
 * input. A delivery function maps the hit element (null when nothing was hit) and the requested
 * operation interface to an index into the operations array, and a negative index drops the event.
 * Tap and drag events reach only the chosen operation, and only if it implements the matching
 * interface. Switch-on, switch-off and input-starting go to every wrapped operation, and
 * input-completed goes to all of them with the chosen one last. CurrentSlide is pushed to the
 * wrapped operations on switch-on and cleared on switch-off.
 */
using System;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace Sytazo.Paint
{
	/// <summary>
	/// 用于判断拖移开始位置上的元素是否属于某个类型，并根据判断结果将后续事件转交到指定操作的操作类型。
	/// </summary>
	public sealed class HitTestModeOperation : IModePrepareOperation, IModeInputPrepareOperation, IModeTapOperation, IModeDragOperation
	{
		[NotNull]
		private readonly IModeOperation[] _operations;
		/// <summary>
		/// Maps the hit element and the requested interface type to an index into _operations. A
		/// negative result means no delivery, and any other result must be below the array length.
		/// </summary>
		[NotNull]
		private readonly Func<Element, Type, Int32> _deliverIndexes;

		/// <summary>
		/// 获取或设置当前所操作的幻灯片。
		/// </summary>
		public Slide CurrentSlide { get; set; }

		/// <summary>
		/// 初始化<see cref="HitTestModeOperation"/>的新实例。
		/// </summary>
		/// <param name="hitOperation">被命中后，传递指定其事件的操作对象。可为<value>null</value>。</param>
		/// <param name="notHitOperation">未命中后，传递指定其事件的操作对象。可为<value>null</value>。</param>
		public HitTestModeOperation([CanBeNull]IModeOperation hitOperation, [CanBeNull]IModeOperation notHitOperation)
		{
			// With neither operation, every event is dropped because the function always returns
			// -1.
			if (hitOperation == null && notHitOperation == null)
			{
				_operations = new IModeOperation[0];
				_deliverIndexes = (h, t) => -1;
			}
			else if (hitOperation == null)
			{
				_operations = new[] { notHitOperation };
				// Only the not-hit operation exists, at index 0, so it receives events when no
				// element was hit (h is null) and nothing receives them otherwise.
				_deliverIndexes = (h, t) => h == null ? 0 : -1;
			}
			else if (notHitOperation == null)
			{
				_operations = new[] { hitOperation };
				_deliverIndexes = (h, t) => h != null ? 0 : -1;
			}
			else
			{
				_operations = new[] { hitOperation, notHitOperation };
				// Example: a hit element yields 0 (hitOperation), and a miss yields 1
				// (notHitOperation).
				_deliverIndexes = (h, t) => h != null ? 0 : 1;
			}
		}

		/// <summary>
		/// 初始化<see cref="HitTestModeOperation"/>的新实例。
		/// </summary>
		/// <param name="deliverIndexes">确定元素对应的操作类型所在的索引的函数。</param>
		/// <param name="operations">所操作对象。</param>
		/// <exception cref="ArgumentNullException"><paramref name="deliverIndexes"/>为<value>null</value>。</exception>
		public HitTestModeOperation([NotNull]Func<Element, Int32> deliverIndexes, params IModeOperation[] operations)
		{
			if (deliverIndexes == null)
				throw new ArgumentNullException(nameof(deliverIndexes));

			_operations = operations;
			// Adapts the one-argument function by ignoring the requested interface type, so tap,
			// drag and input events all pick the same index.
			_deliverIndexes = (h, t) => deliverIndexes(h);
		}

		/// <summary>
		/// 初始化<see cref="HitTestModeOperation"/>的新实例。
		/// </summary>
		/// <param name="deliverIndexes">确定元素对应的操作类型所在的索引的函数。</param>
		/// <param name="operations">所操作对象。</param>
		/// <exception cref="ArgumentNullException"><paramref name="deliverIndexes"/>为<value>null</value>。</exception>
		public HitTestModeOperation([NotNull]Func<Element, Type, Int32> deliverIndexes, params IModeOperation[] operations)
		{
			if (deliverIndexes == null)
				throw new ArgumentNullException(nameof(deliverIndexes));

			_operations = operations;
			_deliverIndexes = deliverIndexes;
		}

		private void DeliverEvents<TModeOperation>([CanBeNull]Element hittedElement, Action<TModeOperation> deliver)
			where TModeOperation : class, IModeOperation
		{
			// The requested interface type is passed so that a caller-supplied function can pick a
			// different operation for each kind of event.
			var index = _deliverIndexes(hittedElement, typeof(TModeOperation));
			if (index < 0)
				return;

			// A chosen operation that does not implement the requested interface is skipped
			// silently.
			var operation = _operations[index] as TModeOperation;
			if (operation != null)
				deliver(operation);
		}

		/// <summary>
		/// 当被某个幻灯片加载时调用。
		/// </summary>
		/// <remarks>
		/// 若需要此方法被调用，必须同时实现<see cref="IModePrepareOperation"/>。
		/// </remarks>
		public void OnSwitchOn()
		{
			// CurrentSlide is assigned to every operation before any OnSwitchOn runs, so
			// operations can use it while switching on.
			_operations.ForEach(o => o.CurrentSlide = CurrentSlide);
			_operations.OfType<IModePrepareOperation>().ForEach(o => o.OnSwitchOn());
		}

		/// <summary>
		/// 当从某个幻灯片卸载时调用。
		/// </summary>
		/// <remarks>
		/// 若需要此方法被调用，必须同时实现<see cref="IModePrepareOperation"/>。
		/// </remarks>
		public void OnSwitchOff()
		{
			_operations.OfType<IModePrepareOperation>().ForEach(o => o.OnSwitchOff());
			// The slide is cleared only after OnSwitchOff, so operations still see it while
			// switching off.
			_operations.ForEach(o => o.CurrentSlide = null);
		}

		/// <summary>
		/// 即将触发输入时调用。
		/// </summary>
		/// <param name="e">有关触发的输入的事件数据。</param>
		public void OnInputStarting(ModeInputEventArgs e)
		{
			// Unlike tap and drag, input-starting goes to every operation that implements the
			// interface, whatever element was hit.
			_operations.OfType<IModeInputPrepareOperation>().ForEach(o => o.OnInputStarting(e));
		}

		/// <summary>
		/// 已触发输入时调用
		/// </summary>
		/// <param name="e">有关触发的输入的事件数据。</param>
		public void OnInputCompleted(ModeInputEventArgs e)
		{
			// Every operation except the chosen one is notified first, then the chosen one through
			// DeliverEvents, so it receives OnInputCompleted last. With a negative index, the
			// first pass covers all operations and DeliverEvents does nothing.
			var deliverIndex = _deliverIndexes(e.Element, typeof(IModeInputPrepareOperation));
			_operations.Where((o, i) => i != deliverIndex).OfType<IModeInputPrepareOperation>().ForEach(o => o.OnInputCompleted(e));
			DeliverEvents<IModeInputPrepareOperation>(e.Element, o => o.OnInputCompleted(e));
		}

		/// <summary>
		/// 点击操作后调用。
		/// </summary>
		/// <param name="e">有关点击操作的事件数据。</param>
		public void OnTap(ModeInputEventArgs e)
		{
			DeliverEvents<IModeTapOperation>(e.Element, ope => ope.OnTap(e));
		}

		/// <summary>
		/// 拖移操作已开始时调用。
		/// </summary>
		/// <param name="e">有关拖移操作的事件数据。</param>
		public void OnDragStarted(ModeInputDragEventArgs e)
		{
			DeliverEvents<IModeDragOperation>(e.Element, ope => ope.OnDragStarted(e));
		}

		/// <summary>
		/// 拖移操作发生改变时调用。
		/// </summary>
		/// <param name="e">有关拖移操作的事件数据。</param>
		public void OnDragDelta(ModeInputDragEventArgs e)
		{
			DeliverEvents<IModeDragOperation>(e.Element, ope => ope.OnDragDelta(e));
		}

		/// <summary>
		/// 拖移操作已完成时调用。
		/// </summary>
		/// <param name="e">有关拖移操作的事件数据。</param>
		public void OnDragCompleted(ModeInputDragEventArgs e)
		{
			DeliverEvents<IModeDragOperation>(e.Element, ope => ope.OnDragCompleted(e));
		}

		/// <summary>
		/// 拖移操作已终止时调用。
		/// </summary>
		/// <param name="e">有关拖移操作的事件数据。</param>
		public void OnDragCanceled(ModeInputDragEventArgs e)
		{
			DeliverEvents<IModeDragOperation>(e.Element, ope => ope.OnDragCanceled(e));
		}
	}
}
