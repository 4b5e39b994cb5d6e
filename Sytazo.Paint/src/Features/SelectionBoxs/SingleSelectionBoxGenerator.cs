/*
 * Collects selection adds and removes arriving before the dispatcher runs, and applies them once
 * as a selection operator on the slide. Both entry points edit a shared cached element list and
 * set one of two flags, each clearing the other, so a queued callback returns early if the other
 * kind of request came later. The callback filters the cache. A non-empty result installs or
 * updates the subclass's box as the slide's operator; an empty one removes the current operator.
 * Afterwards, Bounds changes on the selected elements are forwarded to the operator unless it is
 * transforming. Subclasses supply the box, filtering, selection-change handling and attachments.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;


namespace Sytazo.Paint.Features.SelectionBoxs;

/// <summary>
/// 单个元素选择框的生成器。
/// </summary>
public class SingleSelectionBoxGenerator : ISelectionBoxGenerator
{
    /// <summary>
    /// 元素<see cref="Element"/>选择操作器<see cref="ISelectionOperator"/>的附加属性<para/>
    /// 如果元素的初始选择框被替换掉，此属性值将不会改变。
    /// </summary>
    private static readonly DependencyProperty OwnerOperatorProperty = DependencyProperty.RegisterAttached(
        "OwnerOperator", typeof(ISelectionOperator), typeof(SingleSelectionBoxGenerator), new PropertyMetadata(null));

    void ISelectionBoxGenerator.GenerateSelectionBox(Slide slide, IList<Element> elements)
    {
        if (slide is null) { throw new ArgumentNullException(nameof(slide)); }

        if (elements is null) { throw new ArgumentNullException(nameof(elements)); }

        // Cancels any pending degeneration, whose callback will return early. This request's
        // callback then works on the cache, which already reflects both kinds of change.
        isPerformingDegeneration = false;

        // Only the first call of a batch queues a callback; later calls before it runs only append
        // their elements.
        if (!isGenerationWaiting)
        {
            isGenerationWaiting = true;
            _ = Dispatcher.CurrentDispatcher.BeginInvoke(() =>
            {
                // Checked again because a DegenerateSelectionBox call may have cleared the flag
                // after this callback was queued.
                if (isGenerationWaiting is not true)
                {
                    return;
                }

                isGenerationWaiting = false;

                // Filter may rewrite both the cache and the slide's selection before the box is
                // built from them.
                Filter(slide, cachedElementList);
                GenerateSelectionBoxInner(slide, cachedElementList);
            }, DispatcherPriority.Normal);
        }

        // Appending after queuing works because the callback runs later. For example, calls with
        // [a] and then [b] in one turn give a single callback that sees [a, b].
        cachedElementList.AddRange(elements);
    }
    void ISelectionBoxGenerator.DegenerateSelectionBox(Slide slide, IList<Element> elements)
    {
        if (slide is null) { throw new ArgumentNullException(nameof(slide)); }

        if (elements is null) { throw new ArgumentNullException(nameof(elements)); }

        void generateSelectionBox()
        {
            if (isPerformingDegeneration is not true)
            {
                return;
            }

            isPerformingDegeneration = false;

            Filter(slide, cachedElementList);
            DegenerateSelectionBoxInner(slide, cachedElementList);
        }

        // Cancels a pending generation callback, for the same reason given in
        // GenerateSelectionBox.
        isGenerationWaiting = false;

        if (!isPerformingDegeneration)
        {
            isPerformingDegeneration = true;
            // If the removed elements are exactly the cached ones, ignoring order, the selection
            // becomes empty. It is processed at once with an empty cache, which removes the
            // operator synchronously.
            if (elements.SequenceEqualIgnoreOrder(cachedElementList))
            {
                // 如果元素列表完全相等了，立即执行伸缩
                cachedElementList.Clear();
                // The flag was just set, so this call passes its guard and resets the flag itself.
                generateSelectionBox();
                return;
            }

            // Partial removals are deferred like generation. The removals below still run before
            // the callback does.
            _ = Dispatcher.CurrentDispatcher.BeginInvoke(generateSelectionBox, DispatcherPriority.Normal);
        }
        // For example, a cache of [a, b, c] minus [b] leaves [a, c] for the queued callback.
        elements.ForEach(x => cachedElementList.Remove(x));
    }

    /// <summary>
    /// 生成单个元素选择框。
    /// </summary>
    /// <param name="slide">选择框所在的画面。</param>
    /// <param name="elements">被选中的元素列表。</param>
    /// <returns>创建的选择元素</returns>
    /// <remarks>此方法必须以异步执行才有效。</remarks>
    private void GenerateSelectionBoxInner(Slide slide, IList<Element> elements)
    {
        ChangeSelectionBox(slide, elements);
    }
    /// <summary>
    /// 缩小单个元素选择框。
    /// </summary>
    /// <param name="slide">选择框所在的画面。</param>
    /// <param name="elements">被选中的元素列表。</param>
    /// <remarks>此方法必须以异步执行才有效。</remarks>
    private void DegenerateSelectionBoxInner(Slide slide, IList<Element> elements)
    {
        ChangeSelectionBox(slide, elements);
    }

    /// <summary>
    /// 变化选择框。
    /// </summary>
    private void ChangeSelectionBox(Slide slide, IList<Element> elements)
    {
        // A non-empty list installs or updates the operator; an empty list removes it.
        if (elements.Any())
        {
            AddOrUpdateSelectionBox(slide, elements);
        }
        else
        {
            RemoveSelectionBox(slide);
        }
    }
    private void AddOrUpdateSelectionBox(Slide slide, IList<Element> elements)
    {
        // Only the first operator on the slide is considered.
        ISelectionOperator? selectOperator = slide.GetSelectionOperators().FirstOrDefault();

        // The subclass chooses the box; the base version throws. A null result leaves the slide
        // unchanged.
        ISelectionBox? selectionBox = GetSelectionBoxCore(elements);

        if (selectionBox is null)
        {
            return;
        }
        // A different existing operator is removed first. That raises a selection change with an
        // empty list and removes it from the layer.
        if (selectOperator is not null && selectOperator != selectionBox)
        {
            RemoveSelectionBox(slide);
        }
        if (selectOperator is null || (selectOperator != selectionBox))
        {
            // The box must also be an ISelectionOperator and, for the layer, a FrameworkElement;
            // the casts throw otherwise.
            selectOperator = (ISelectionOperator)selectionBox;
            var attached = slide.GetAttachedSelectionBoxLayer();
            // With no layer, nothing is added and no selection change is raised.
            if (attached is null)
            {
                return;
            }
            // Raised before the operator is added to the layer, so listeners and subclass handling
            // are in place first.
            RaiseSelectionChanged(selectOperator, selectionBox, elements);
            try
            {
                attached.OuterVisuals.Add((FrameworkElement)selectOperator);
            }
            catch (ArgumentException ex)
            {
                // WPF throws ArgumentException when a visual that already has a parent is added.
                // It is rethrown with the selected element types listed.
                throw new InvalidOperationException("元素的选择框已存在界面上，不能重复为元素添加选择框。否则将会出现“在指定子级连接到新的父 Visual 之前必须断开与当前父 Visual 的连接”异常。" +
                    $"ElementTypes={string.Join(";", elements.Select(t => t.GetType().FullName))}", ex);
            }
        }
        else
        {
            // Same operator: only the element listeners and the subclass notification are
            // refreshed.
            RaiseSelectionChanged(selectOperator, selectOperator.Box, elements);
        }


        // Recomputes the operator's bounds and rotation from the new elements.
        selectOperator.OnSelectionUpdated();
    }

    private void RemoveSelectionBox(Slide slide)
    {
        ISelectionOperator? selectOperator = slide.GetSelectionOperators().FirstOrDefault();
        if (selectOperator is not null)
        {
            // Passing the empty list unsubscribes every listened element and shows the subclass an
            // empty selection.
            RaiseSelectionChanged(selectOperator, selectOperator.Box, EmptyList);
            ((DependencyObject)selectOperator.Box).ClearValue(OwnerOperatorProperty);

            if (selectOperator is Visual visual)
            {
                slide.GetAttachedSelectionBoxLayer()?.OuterVisuals.Remove(visual);
            }

            slide.DetachSelectionBoxLayerWhenEmpty();
        }
    }

    /// <summary>
    /// 过滤即将选中的对象
    /// </summary>
    /// <param name="slide"></param>
    /// <param name="elements"></param>
    private void Filter(Slide slide, List<Element> elements)
    {
        IList<Element> result = FilterCore(slide, elements);
        // Acts only when FilterCore returns another list with different contents; the default
        // returns the same instance, so nothing changes. The slide's editable selection is
        // replaced first, then the cache, so both hold the same elements.
        if (!object.Equals(elements, result) && !elements.SequenceEqual(result))
        {
            var select = slide.GetEditableSelectedElements();
            select.Clear();
            select.AddRange(result);
            elements.Clear();
            elements.AddRange(result);
        }
    }

    /// <summary>
    /// Shared empty list passed when a selection is cleared.
    /// </summary>
    private static readonly IList<Element> EmptyList = new Element[0];

    /// <summary>
    /// 过滤
    /// </summary>
    [NotNull]
    [ItemNotNull]
    protected virtual IList<Element> FilterCore([NotNull] Slide slide, [NotNull][ItemNotNull] IList<Element> elements)
    {
        // The default keeps every element.
        return elements;
    }


    /// <summary>
    /// 元素选中状态发生变化时使用。
    /// </summary>
    /// <param name="operator"></param>
    /// <param name="box"></param>
    /// <param name="elements"></param>
    private void RaiseSelectionChanged(ISelectionOperator @operator, ISelectionBox box
        , IList<Element> elements)
    {
        // Stored so Element_PropertyChanged can reach the current operator.
        cachedSelectionOperator = @operator;
        if (listenedElementList is not null)
        {
            // Handlers on the previous elements are removed first, so elements that left the
            // selection stop notifying. A copy is kept so later cache edits do not change what
            // gets unsubscribed.
            listenedElementList.ForEach(x => x.PropertyChanged -= Element_PropertyChanged);
        }
        elements.ForEach(x => x.PropertyChanged += Element_PropertyChanged);
        listenedElementList = elements.ToList();
        OnSelectionChanged(@operator, box, elements);
    }

    private void Element_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Ignored while there is no operator or while it is in a transform.
        if (cachedSelectionOperator is null || cachedSelectionOperator.IsTransforming)
        {
            return;
        }
        // Only Bounds changes are forwarded; other property names do nothing here.
        if (e.PropertyName == nameof(Element.Bounds))
        {
            // pos/width/height
            cachedSelectionOperator?.OnSelectionUpdated();
        }
    }



    /// <summary>
    /// Set while a generation callback is queued and not yet cancelled.
    /// </summary>
    private bool isGenerationWaiting;

    /// <summary>
    /// Set while a degeneration callback is pending and not yet cancelled.
    /// </summary>
    private bool isPerformingDegeneration;

    /// <summary>
    /// 元素选择框对象
    /// </summary>
    /// <param name="elements"></param>
    /// <returns></returns>
    protected virtual ISelectionBox? GetSelectionBoxCore([NotNull][ItemNotNull] IList<Element> elements)
    {
        // Subclasses must override this; the base version throws.
        throw new NotImplementedException("在 Sytazo.Paint 中尚未实现默认的独立选择框。");
    }
    /// <summary>
    /// 元素选择结果改变
    /// </summary>
    /// <param name="operator"></param>
    /// <param name="box"></param>
    /// <param name="elements"></param>
    protected virtual void OnSelectionChanged(ISelectionOperator @operator, ISelectionBox box
        , IList<Element> elements)
    {
        // The default forwards to the two-argument overload, which throws unless it is overridden.
        // A subclass therefore has to override one of the two.
        OnSelectionChanged(box, elements);
    }

    /// <summary>
    /// 元素选择结果改变
    /// </summary>
    [Obsolete("请使用 OnSelectionChanged 的三个参数的重载以获得更灵活的流程控制方式。使用后，" +
    "此方法的重载将不再可用。")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual void OnSelectionChanged(ISelectionBox box
       , IList<Element> elements)
    {
        throw new NotImplementedException("在 Sytazo.Paint 中尚未实现默认的独立选择框。");
    }

    /// <summary>
    /// 设置选择框的附加对象。
    /// </summary>
    /// <param name="operator">选择操作器。</param>
    /// <param name="attachment">要附加的对象。</param>
    protected void SetAttachment([NotNull] ISelectionOperator @operator, [CanBeNull] UIElement attachment)
    {
        if (@operator is null) { throw new ArgumentNullException(nameof(@operator)); }

        Slide? slide;
        // The slide is found from the first selected element. With no selection, the host
        // remembered by an earlier call supplies it and is then forgotten; with neither, nothing
        // happens.
        var element = @operator.SelectedElements.FirstOrDefault();
        if (element is null)
        {
            if (attachedHost is null)
            {
                return;
            }
            slide = attachedHost.Owner;
            attachedHost = null;
        }
        else
        {
            slide = Slide.GetSlide(element);
        }

        // A null attachment clears every SelectionAttachmentHost from the slide's layer.
        if (attachment is null)
        {
            SelectionBoxLayer? attached = slide.GetSelectionBoxLayer();
            if (attached is not null)
            {
                // Iterates a copy because OuterVisuals is changed inside the loop. Child is
                // cleared so the attachment leaves its host and can be placed elsewhere.
                foreach (var item in attached.OuterVisuals.OfType<SelectionAttachmentHost>().ToList())
                {
                    item.Child = null;
                    attached.OuterVisuals.Remove(item);
                }

                slide.DetachSelectionBoxLayerWhenEmpty();
            }
        }
        else
        {
            // Otherwise, existing hosts are replaced by a single new host wrapping the attachment.
            // It is remembered for a later call made with an empty selection.
            SelectionBoxLayer? attached = slide.GetAttachedSelectionBoxLayer();
            if (attached is not null)
            {
                foreach (var item in attached.OuterVisuals.OfType<SelectionAttachmentHost>().ToList())
                {
                    item.Child = null;
                    attached.OuterVisuals.Remove(item);
                }

                var host = new SelectionAttachmentHost(slide) { Child = attachment };
                attachedHost = host;

                attached.OuterVisuals.Add(host);
            }
        }
    }
    /// <summary>
    /// 获取缓存的元素列表。
    /// </summary>
    private readonly List<Element> cachedElementList = new();
    /// <summary>
    /// Elements currently subscribed to, kept so they can be unsubscribed on the next selection
    /// change.
    /// </summary>
    private IList<Element>? listenedElementList;
    private ISelectionOperator? cachedSelectionOperator;
    private SelectionAttachmentHost? attachedHost;


}
