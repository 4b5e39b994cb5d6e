/*
 * Composite mode operation that forwards each input callback to one of several inner operations. A
 * function of the hit element and the requested operation interface picks which one. The
 * constructors build the operation array and that index function. DeliverEvents calls the
 * function, casts the chosen operation to the needed interface and invokes it. Switch-on,
 * switch-off and input-starting go to all inner operations, and switch-on/off also hand
 * CurrentSlide to each of them, so CurrentSlide has to be set before OnSwitchOn.
 */
using System;
using System.Linq;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 实现了 <see cref="IModeOperation"/> 的群组操作，为提供基于一个命中的特定元素，而分派给不同的操作。
	/// </summary>
	public sealed class HitTestModeOperation : IModePrepareOperation, IModeOperation, IModeInputPrepareOperation, IModeTapOperation, IModeDragOperation
	{
		[NotNull]
		private readonly IModeOperation[] modeOperations;

		[NotNull]
		private readonly Func<Element, Type, int> deliverIndexes;

		/// <summary>
		/// 传入 命中 和 未命中 的空元素操作。
		/// </summary>
		/// <param name="hitOperation">当命中时，实际执行的操作。</param>
		/// <param name="notHitOperation">当未命中时，实际执行的操作。</param>
		public HitTestModeOperation([CanBeNull] IModeOperation hitOperation, [CanBeNull] IModeOperation notHitOperation)
		{
			if (hitOperation == null && notHitOperation == null)
			{
				this.modeOperations = new IModeOperation[0];
				// With neither operation given, the index is always -1, so DeliverEvents never
				// dispatches anything.
				this.deliverIndexes = (h, t) => -1;
			}
			else if (hitOperation == null)
			{
				this.modeOperations = new[] { notHitOperation };
				// With only the miss operation, a null hit element selects index 0 and any hit
				// returns -1 to skip.
				this.deliverIndexes = (h, t) => h == null ? 0 : -1;
			}
			else if (notHitOperation == null)
			{
				this.modeOperations = new[] { hitOperation };
				this.deliverIndexes = (h, t) => h != null ? 0 : -1;
			}
			else
			{
				this.modeOperations = new[] { hitOperation, notHitOperation };
				// With both given, a hit element selects index 0 (hitOperation) and a null one
				// index 1; for example, a tap on empty space with Element null calls
				// notHitOperation.OnTap.
				this.deliverIndexes = (h, t) => h == null ? 1 : 0;
			}
		}

		/// <summary>
		/// 提供一个函数传入操作集合。函数用于计算出，在命中的元素时，应该使用这些操作集合的哪一个操作。
		/// </summary>
		/// <param name="deliverIndexes">返回要用的操作集的索引，采用 参数 operations 分派。返回 -1 则表示不应用任何一个操作。</param>
		/// <param name="operations">scene 操作集合。</param>
		public HitTestModeOperation([NotNull] Func<Element, int> deliverIndexes, params IModeOperation[] operations)
		{
			if (deliverIndexes == null)
			{
				throw new ArgumentNullException("deliverIndexes");
			}
			// operations is stored as given; any non-negative index the function returns must be
			// within this array, or the lookup in DeliverEvents throws.
			this.modeOperations = operations;
			// This wrapper ignores the requested interface type, so one index serves tap, drag and
			// input-completed dispatch alike.
			this.deliverIndexes = (h, t) => deliverIndexes(h);
		}

		/// <summary>
		/// 提供一个函数传入操作集合。函数用于计算出，在命中的元素时，应该使用这些操作集合的哪一个操作。
		/// </summary>
		/// <param name="deliverIndexes">返回要用的操作集的索引，采用 参数 operations 分派。返回 -1 则表示不应用任何一个操作。</param>
		/// <param name="operations">scene 操作集合。</param>
		public HitTestModeOperation([NotNull] Func<Element, Type, int> deliverIndexes, params IModeOperation[] operations)
		{
			if (deliverIndexes == null)
			{
				throw new ArgumentNullException(nameof(deliverIndexes));
			}
			modeOperations = operations;
			this.deliverIndexes = deliverIndexes;
		}


        private void DeliverEvents<TModeOperation>(Element hittedElement, Action<TModeOperation> deliver)
			where TModeOperation : class, IModeOperation
		{
			var moduleIndex = deliverIndexes(hittedElement, typeof(TModeOperation));
			if (moduleIndex >= 0)
			{
				// An operation that does not implement TModeOperation is skipped without error, as
				// is any negative index.
				var operation = this.modeOperations[moduleIndex] as TModeOperation;
				if (operation != null)
				{
					deliver(operation);
				}
			}
		}

		/// <summary>
		/// 获取或设置当前操作对应的幻灯片。
		/// </summary>
		public Slide CurrentSlide
		{
			get;
			set;
		}

		public void OnSwitchOn()
		{
			// The slide is pushed to every inner operation before any of them runs OnSwitchOn, so
			// they can read it during switch-on.
			this.modeOperations.ForEach(o => o.CurrentSlide = this.CurrentSlide);
			this.modeOperations.OfType<IModePrepareOperation>().ForEach(o => o.OnSwitchOn());
		}

		public void OnSwitchOff()
		{
			// Reverse of OnSwitchOn: operations switch off while they still hold the slide, and
			// only then is it cleared.
			this.modeOperations.OfType<IModePrepareOperation>().ForEach(o => o.OnSwitchOff());
			this.modeOperations.ForEach(o => o.CurrentSlide = null);
		}

		public void OnInputStarting(ModeInputEventArgs e)
		{
			this.modeOperations.OfType<IModeInputPrepareOperation>().ForEach(o => o.OnInputStarting(e));
		}

		public void OnInputCompleted(ModeInputEventArgs e)
		{
			// Every inner operation except the selected one gets OnInputCompleted first, and the
			// selected one gets it last through DeliverEvents. With index -1 all of them get it in
			// the first pass and DeliverEvents adds nothing.
			var deliverIndex = this.deliverIndexes(e.Element, typeof(IModeInputPrepareOperation));
			this.modeOperations.Where((o, i) => i != deliverIndex).OfType<IModeInputPrepareOperation>().ForEach(o => o.OnInputCompleted(e));

			DeliverEvents<IModeInputPrepareOperation>(e.Element, o => o.OnInputCompleted(e));
		}

		public void OnTap(ModeInputEventArgs e)
		{
			DeliverEvents<IModeTapOperation>(e.Element, ope => ope.OnTap(e));
		}

		public void OnDragStarted(ModeInputDragEventArgs e)
		{
			DeliverEvents<IModeDragOperation>(e.Element, ope => ope.OnDragStarted(e));
		}

		public void OnDragDelta(ModeInputDragEventArgs e)
		{
			DeliverEvents<IModeDragOperation>(e.Element, ope => ope.OnDragDelta(e));
		}

		public void OnDragCompleted(ModeInputDragEventArgs e)
		{
			DeliverEvents<IModeDragOperation>(e.Element, ope => ope.OnDragCompleted(e));
		}

		public void OnDragCanceled(ModeInputDragEventArgs e)
		{
			DeliverEvents<IModeDragOperation>(e.Element, ope => ope.OnDragCanceled(e));
		}
	}
}
