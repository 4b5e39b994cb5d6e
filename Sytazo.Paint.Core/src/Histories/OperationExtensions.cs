/*
 * Lets callers wrap an edit to elements between a start call and an end call so the change becomes
 * one undoable step. Start snapshots the elements and whether they are all selected, keyed by an
 * XOR of their hash codes in a static dictionary. End finds the builder by the same key, makes
 * deltas, notifies the slide and inserts an ElementsDeltaOperation into the board's undo service.
 * Cancel drops a pending start and notes its key in a second set, which the next End for that key
 * clears. DoOperation runs start, the action, and end in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Sytazo.Paint;
using Sytazo.Paint.Histories;
using Sytazo.Windows;
using Sytazo.Windows.VisualTree;

namespace Sytazo.Paint.Histories
{
    /// <summary>
    /// 撤销重做操作快捷扩展工具
    /// </summary>
    /// <remarks>适用于临时的操作，使操作依次进行: 开始操作 --> 进行持续操作 --> 结束操作</remarks>
    public static partial class OperationExtensions
    {
        /// <summary>
        /// 临时元素字典
        /// </summary>
        /// <remarks>避免反射</remarks>
        private static readonly Dictionary<int, OperationDeltaBuilder> ElementDeltas = new Dictionary<int, OperationDeltaBuilder>();

        /// <summary>
        /// 取消的元素增量集合
        /// </summary>
        private static readonly HashSet<int> CanceldElementDeltas = new HashSet<int>();

        /// <summary>
        /// 开始操作，将保存该操作之前元素的状态信息
        /// </summary>
        public static void StartOperation(this IEnumerable<IElement> elements)
        {
            var builder = new OperationDeltaBuilder(elements);
            // Selection before the edit is kept for undo; End reads the selection after the edit
            // for redo.
            builder.AreElementsSelected = AreAllElementsSelected(builder.Elements);
            // The key depends only on which elements are passed, so End and Cancel must receive
            // the same elements, in any order, to find this builder; an element listed twice
            // cancels itself out of the key.
            var hashCode = HashCodeHelper.CombineHashCode(builder.Elements);
            // Removing first lets a new start for the same elements replace a pending one instead
            // of throwing on the duplicate key.
            ElementDeltas.Remove(hashCode);
            ElementDeltas.Add(hashCode, builder);
        }

        /// <summary>
        /// 开始操作，将保存该操作之前元素的状态信息
        /// </summary>
        public static void StartOperation(this IElement element)
        {
            StartOperation(new[] { element });
        }

        /// <summary>
        /// 结束一个不可插入的元素修改操作并连存储到撤销重做栈中，同方法对调用的匹配需要在开始和结束实例
        /// 时使用相同的对象，否则无法达到预期效果。
        /// 注意：本方法试图用于元素本身的处理，触发的撤销重做不可插入
        /// </summary>
        public static void EndOperation(this IEnumerable<IElement> elements)
        {
            var hashCode = HashCodeHelper.CombineHashCode(elements);
            OperationDeltaBuilder builder;
            // No pending builder means the elements were never started or were cancelled; End then
            // only clears the cancel mark and records nothing.
            if (ElementDeltas.TryGetValue(hashCode, out builder) == false)
            {
                if (CanceldElementDeltas.Contains(hashCode))
                    CanceldElementDeltas.Remove(hashCode);
                return;
            }

            // Removed before anything else runs, so a second End for the same key does nothing.
            ElementDeltas.Remove(hashCode);
            var deltas = builder.ToElementDeltaArray();
            // The slide comes from the first element, so all elements are expected to sit on that
            // one slide.
            var slide = GetParentSlide(builder.Elements);
            slide.RaiseElementChangedEventFinally(deltas);
            // Inserted after the edit has already happened, so nothing is replayed here; selection
            // state after the edit becomes the redo selection flag.
            slide.ParentBoard.UndoRedoService.Insert(new ElementsDeltaOperation(slide, deltas,
                builder.AreElementsSelected, AreAllElementsSelected(builder.Elements)));
        }

        /// <summary>
        /// 结束一个不可插入的元素修改操作并连存储到撤销重做栈中，同方法对调用的匹配需要在开始和结束实例
        /// 时使用相同的对象，否则无法达到预期效果。
        /// 注意：本方法试图用于元素本身的处理，触发的撤销重做不可插入
        /// </summary>
        public static void EndOperation(this IElement element)
        {
            EndOperation(new[] { element });
        }

        /// <summary>
        /// 执行操作，遍历集合元素，使其执行由参数传入的操作委托。
        /// </summary>
        public static void DoOperation(this IEnumerable<IElement> elements, Action<IElement> operate)
        {
            // Materialised once so start, action and end see the same elements and compute the
            // same key.
            var elementArray = elements as IElement[] ?? elements.ToArray();
            StartOperation(elementArray);
            elementArray.ForEach(operate);
            EndOperation(elementArray);
        }

        /// <summary>
        /// 执行操作，遍历集合元素，使其执行由参数传入的操作委托。
        /// </summary>
        public static void DoOperation<T>(this IEnumerable<IElement> elements, Action<T> operate)
        {
            var elementArray = elements as IElement[] ?? elements.ToArray();
            StartOperation(elementArray);
            ((IEnumerable)elementArray).Cast<T>().ForEach(operate);
            EndOperation(elementArray);
        }

        /// <summary>
        /// 执行操作，遍历集合元素，使其执行由参数传入的操作委托。
        /// </summary>
        public static void DoOperation<T>(this IEnumerable<T> elements, Action<T> operate)
            where T : IElement
        {
            // Forwards to the IEnumerable<IElement> overload with T fixed, so the action receives
            // each element typed as T.
            elements.Cast<IElement>().DoOperation<T>(operate);
        }

        /// <summary>
        /// 执行操作，遍历集合元素，使其执行由参数传入的操作委托。
        /// </summary>
        public static void DoOperation<T>(this IElement element, Action<T> operate)
        {
            StartOperation(element);
            // Throws InvalidCastException if the element is not a T, after Start has recorded it.
            operate((T)element);
            EndOperation(element);
        }

        /// <summary>
        /// 执行操作，遍历集合元素，使其执行由参数传入的操作委托。
        /// </summary>
        public static void DoOperation<T>(this T element, Action<T> operate) where T : IElement
        {
            DoOperation((IElement)element, operate);
        }

        /// <summary>
        /// 执行操作，遍历集合元素，使其执行由参数传入的操作委托。
        /// </summary>
        public static void DoOperation(this IElement element, Action<IElement> operate)
        {
            StartOperation(element);
            operate(element);
            EndOperation(element);
        }

        /// <summary>
        /// 取消操作
        /// </summary>
        public static void CancelOperation(this IEnumerable<IElement> elements)
        {
            // Only a start that is still pending is cancelled and marked; otherwise nothing
            // changes.
            var hashCode = HashCodeHelper.CombineHashCode(elements);
            if (ElementDeltas.ContainsKey(hashCode))
            {
                ElementDeltas.Remove(hashCode);
                CanceldElementDeltas.Add(hashCode);
            }

        }

        /// <summary>
        /// 取消操作
        /// </summary>
        public static void CancelOperation(this IElement element)
        {
            CancelOperation(new[] { element });
        }

        private static Slide GetParentSlide(IEnumerable<IElement> elements)
        {
            // Throws InvalidOperationException from First on an empty sequence.
            return GetParentSlide(elements.First());
        }

        private static Slide GetParentSlide(IElement element)
        {
            // Throws InvalidCastException if the element is not a UIElement.
            return ((UIElement)element).VisualAncestor<Slide>().Value;
        }

        [Conditional("DEBUG")]
        private static void CheckElements(IEnumerable<IElement> elements)
        {
            var slide = GetParentSlide(elements.First());
            foreach (var element in elements)
            {
            }
        }

        /// <summary>
        /// Adds the selection state captured at Start to the base builder's snapshot.
        /// </summary>
        private class OperationDeltaBuilder : ElementDeltaBuilder
        {
            public OperationDeltaBuilder(IEnumerable<IElement> elements)
                : base(elements)
            {
            }

            public bool AreElementsSelected { get; set; }
        }
    }
    /// <summary>
    /// Hash 值正合入口
    /// </summary>
    /// <remarks>可将此类拓展</remarks>
    public static class HashCodeHelper
    {
        public static int CombineHashCode(IEnumerable objects)
        {
            // XOR of the items' hash codes starting from 0, with null items skipped by OfType. An
            // empty sequence gives 0, and order does not matter: {a, b} and {b, a} give the same
            // key.
            return objects.OfType<object>().Aggregate(0, (previousValue, e) => previousValue ^ e.GetHashCode());
        }
    }
}
