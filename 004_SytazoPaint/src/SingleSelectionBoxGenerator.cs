/*
 * Maintains the single selection box on a slide and batches selection changes through the WPF
 * dispatcher. Generate and degenerate calls add elements to or remove them from one shared pending
 * list. Each kind schedules at most one callback, and each call clears the other kind's flag, so a
 * pending callback of the other kind returns without acting. The callback filters the list through
 * FilterCore and then reuses the slide's first selection operator or creates a box through
 * GetSelectionBoxCore; an empty list removes the box instead. While a box is shown, Bounds changes
 * on the selected elements refresh its operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace Sytazo.Paint
{
	/// <summary>
	/// 提供一个独立选择框。
	/// </summary>
	public class SingleSelectionBoxGenerator : ISelectionBoxGenerator
	{
		/// <summary>
		/// Shared empty list passed on removal, so the previously selected elements lose their
		/// PropertyChanged subscriptions.
		/// </summary>
		private static readonly IList<Element> EmptyElements = new Element[0];
		private static readonly DependencyProperty OwnerOperatorProperty =
			DependencyProperty.RegisterAttached("OwnerOperator", typeof(ISelectionOperator), typeof(SingleSelectionBoxGenerator),
				new PropertyMetadata(null));

		private readonly List<Element> _currentSelectedElements = new List<Element>(); // 缓存选择框更新期间被添加或移除的元素
		/// <summary>
		/// Pending flags for the two scheduled callbacks; each callback acts only if its own flag
		/// is still set when it runs.
		/// </summary>
		private Boolean _isGeneratingSelectionBox;
		private Boolean _isDegeneratingSelectionBox;
		private ISelectionOperator _currentOperator;
		/// <summary>
		/// Snapshot of the elements subscribed to PropertyChanged, kept so they can be unsubscribed
		/// on the next selection change.
		/// </summary>
		private IList<Element> _lastSelectedElements;

		void ISelectionBoxGenerator.GenerateSelectionBox(Slide slide, IList<Element> elements)
		{
			if (slide == null)
				throw new ArgumentNullException(nameof(slide));

			if (elements == null)
				throw new ArgumentNullException(nameof(elements));

			_isDegeneratingSelectionBox = false;

			if (!_isGeneratingSelectionBox)
			{
				_isGeneratingSelectionBox = true;

				// Only the first call in a batch queues the callback; later calls before it runs
				// only extend the pending list. The list is extended after queuing, and
				// BeginInvoke runs the callback later.
				Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
				{
					if (!_isGeneratingSelectionBox)
						return;

					_isGeneratingSelectionBox = false;

					Filter(slide, _currentSelectedElements); // 过滤不满足条件的元素
					GenerateSelectionBoxInner(slide, _currentSelectedElements); // 创建选择框
				}), DispatcherPriority.Normal);
			}

			_currentSelectedElements.AddRange(elements);
		}

		void ISelectionBoxGenerator.DegenerateSelectionBox(Slide slide, IList<Element> elements)
		{
			if (slide == null)
				throw new ArgumentNullException(nameof(slide));

			if (elements == null)
				throw new ArgumentNullException(nameof(elements));

			Action updateAction = () =>
			{ // 由于判断用于容器的元素属性是否不使用选择框的异步过程可能在此方法调用后完成，则应一直等待，直到此方法确定需再清除选择。
				if (!_isDegeneratingSelectionBox)
					return;

				_isDegeneratingSelectionBox = false;

				Filter(slide, _currentSelectedElements); // 过滤不满足条件的元素
				DegenerateSelectionBoxInner(slide, _currentSelectedElements); // 清除选择框
			};

			_isGeneratingSelectionBox = false; // 重置_isGeneratingSelectionBox的行为描述为“终止创建”。

			if (!_isDegeneratingSelectionBox)
			{ // 若results引用自_currentSelectedElements，刚清除掉了所有元素，并不会生成选择框，下面清空会导引用失效而无从调用update方法。
				_isDegeneratingSelectionBox = true;

				// When the request removes exactly the pending list, the list is cleared and the
				// update runs at once with an empty list, which removes the box instead of waiting
				// for the dispatcher.
				if (elements.SequenceEqual(_currentSelectedElements))
				{
					_currentSelectedElements.Clear();
					updateAction();
					return;
				}

				Dispatcher.CurrentDispatcher.BeginInvoke(updateAction, DispatcherPriority.Normal);
			}

			// Remove drops only the first occurrence of each element, and repeated generate calls
			// can add duplicates.
			elements.ForEach(x => { _currentSelectedElements.Remove(x); });
		}

		private void GenerateSelectionBoxInner(Slide slide, IList<Element> elements)
		{
			ChangeSelectionBox(slide, elements);
		}

		private void DegenerateSelectionBoxInner(Slide slide, IList<Element> elements)
		{
			ChangeSelectionBox(slide, elements);
		}

		/// <summary>
		/// Both generate and degenerate end here: a non-empty list shows or updates the box, and an
		/// empty list removes it.
		/// </summary>
		private void ChangeSelectionBox(Slide slide, IList<Element> elements)
		{
			if (elements.Any())
				AddOrUpdateSelectionBox(slide, elements);
			else
				RemoveSelectionBox(slide);
		}

		private void AddOrUpdateSelectionBox(Slide slide, IList<Element> elements)
		{
			// An existing operator on the slide is reused and only given the new elements; a new
			// box is created only when none exists.
			var @operator = slide.GetSelectionOperators().FirstOrDefault();
			if (@operator != null)
			{
				RaiseSelectionChanged(@operator, @operator.Box, elements);
			}
			else
			{
				var selectionBox = GetSelectionBoxCore(elements);
				if (selectionBox == null)
					return;

				@operator = selectionBox as ISelectionOperator;

				var layer = slide.GetAttachedSelectionBoxLayer();
				// Without an attached selection layer, nothing is shown and OnSelectionUpdated is
				// not reached.
				if (layer == null)
					return;

				RaiseSelectionChanged(@operator, selectionBox, elements);

				// The new box serves as its own operator and is added to the layer only after
				// OnSelectionChanged has seen the elements.
				layer.OuterVisuals.Add(@operator as FrameworkElement);
			}

			@operator.OnSelectionUpdated(); // 此方法确保选择框处于可用状态，若没有，则指定初始状态
		}

		private void RemoveSelectionBox(Slide slide)
		{
			var @operator = slide.GetSelectionOperators().FirstOrDefault();
			if (@operator != null)
			{
				// Passing the empty list unsubscribes the previous elements before the operator
				// leaves the layer.
				RaiseSelectionChanged(@operator, @operator.Box, EmptyElements);

				((DependencyObject)@operator.Box).ClearValue(OwnerOperatorProperty);

				slide.GetAttachedSelectionBoxLayer().OuterVisuals.Remove(@operator as FrameworkElement);
			}
		}

		/// <summary>
		/// The slide's selected elements and the pending list are replaced only when FilterCore
		/// returns a list with different contents; the default FilterCore returns the same list, so
		/// nothing changes.
		/// </summary>
		private void Filter(Slide slide, List<Element> elements)
		{
			var results = FilterCore(slide, elements);
			if (!Equals(elements, results) && !elements.SequenceEqual(results))
			{ // 以下两句必须为此顺序，因为elements和results可能是同一个引用。
				slide.SelectedElements().Clear();
				slide.SelectedElements().AddRange(results);
				elements.Clear();
				elements.AddRange(results);
			}
		}

		/// <summary>
		/// 推断给定的元素列表是否可以被用于创建一个选择框。
		/// </summary>
		/// <remarks>
		/// 当此方法返回的元素序列不为空，且 <paramref name="slide"/> 未被选择的元素列表为空时，会创建一个新选择框并反映在界面上，
		/// 且该选择框创建的依据是 <paramref name="slide"/> 的被选择元素列表，而不是此方法返回的序列。
		/// 若此方法返回的序列为空，则在满足上述条件的前提下将不继续创建选择框。
		/// </remarks>
		/// <param name="slide">待创建选择框的幻灯片。</param>
		/// <param name="elements">待过滤的元素列表。</param>
		/// <returns>被用于创建一个选择框的元素列表。</returns>
		[NotNull, ItemNotNull]
		protected virtual IList<Element> FilterCore([NotNull]Slide slide, [NotNull, ItemNotNull]IList<Element> elements)
		{
			return elements;
		}

		private void RaiseSelectionChanged(ISelectionOperator @operator, ISelectionBox box, IList<Element> elements)
		{
			_currentOperator = @operator;
			// Unsubscribing uses the previous snapshot, and a copy is stored because the list
			// passed in may be the pending list that later calls change.
			_lastSelectedElements?.ForEach(x => { x.PropertyChanged -= Element_PropertyChanged; });
			elements.ForEach(x => { x.PropertyChanged += Element_PropertyChanged; });
			_lastSelectedElements = elements.ToList();
			OnSelectionChanged(@operator, box, elements);
		}

		private void Element_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Bounds changes are ignored while the operator is transforming or when no operator
			// has been set.
			if (_currentOperator == null || _currentOperator.IsTransforming)
				return;

			switch (e.PropertyName)
			{
				case nameof(Element.Bounds):
					_currentOperator?.OnSelectionUpdated();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 返回一个作为选择框的面板，并确保此面板可被用作操作柄。
		/// </summary>
		/// <param name="elements">用于创建选择框的一组元素。</param>
		/// <returns>一个作为选择框的面板，并确保此面板可被用作操作柄。</returns>
		[NotNull]
		protected virtual ISelectionBox GetSelectionBoxCore([NotNull, ItemNotNull]IList<Element> elements)
		{
			// Subclasses must override this, because it is reached whenever the slide has no
			// selection operator yet.
			throw new NotImplementedException("在 Sytazo.Paint 中尚未实现默认的独立选择框。");
		}

		/// <summary>
		/// 选择的元素列表发生改变时发生，并确保 <paramref name="operator"/> 指定的操作柄可在当前场景中使用。
		/// </summary>
		/// <param name="operator">选择的元素列表改变之前所传递的操作柄。</param>
		/// <param name="box">选择改变后用于包裹元素的选择框。不能为<value>null</value>，且与 <paramref name="operator"/> 的 <see cref="ISelectionOperator.Box"/> 一致</param>
		/// <param name="elements">新的元素列表。<seealso cref="FilterCore"/></param>
		protected virtual void OnSelectionChanged(ISelectionOperator @operator, ISelectionBox box, IList<Element> elements)
		{
			// Forwards to the obsolete two-argument hook, so a subclass must override one of the
			// two overloads or a NotImplementedException is thrown.
			OnSelectionChanged(box, elements); // 兼容过去版本。
		}

		/// <summary>
		/// 选择的元素列表发生改变时发生，以提供包裹选定元素的选择框。
		/// </summary>
		/// <param name="box">选择改变后用于包裹元素的选择框。不能为<value>null</value>。</param>
		/// <param name="elements">新的元素列表。<seealso cref="FilterCore"/></param>
		/// <remarks>
		/// 已过期，请使用同名的本类的<see cref="OnSelectionChanged(ISelectionOperator, ISelectionBox, IList{Element})"/>的三个参数的重载。
		/// </remarks>
		[Obsolete(
			 "请使用 " + nameof(OnSelectionChanged) + " 的三个参数的重载以获得更灵活的流程控制方式。使用后，此方法的重载将不再可用。")]
		protected virtual void OnSelectionChanged(ISelectionBox box, IList<Element> elements)
		{
			throw new NotImplementedException("在 Sytazo.Paint 中尚未实现默认的独立选择框。");
		}
	}
}
