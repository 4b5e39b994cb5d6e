/*
 * Records changes to a set of elements between a start call and an end call, and turns them into
 * one undo entry. StartOperation stores a delta builder in a static map, keyed by the combined
 * hash of the elements. EndOperation looks up the builder by the same key and removes it. It then
 * raises a finished ElementsChanged event on the first element's slide, wraps the deltas in an
 * ElementsDeltaOperation and inserts that into the undo provider of the slide's Board ancestor.
 * CancelOperation drops the builder and leaves a mark, which the next end call for that key
 * consumes instead of producing an entry. The DoOperation overloads run start, the caller's action
 * and end in sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

using Sytazo.Linq;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Windows;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 包括一些对绘制操作过程的封装，这对于实现 <see cref="RaiseElementChangedEventInProgress"/> 和 <see cref="RaiseElementChangedEventFinally"/> 是有必要的。
    /// 其中微软注释参考了 DataGrid，毕竟后者也是过程化的编辑元素。
    /// </summary>
    public static class OperationExtensions
    {
        #region StartOperation, EndOperation & CancelOperation

        /// <summary>
        /// Adds no members to ElementDeltaBuilder; it only forwards the elements to the base
        /// constructor and serves as the value type of the builder map.
        /// </summary>
        private class OperationDeltaBuilder : ElementDeltaBuilder
        {
            public OperationDeltaBuilder(IEnumerable<Element> elements)
                : base(elements)
            {
            }
        }

        /// <summary>
        /// Holds the open operations, keyed by HashCodeHelper.CombineHashCode of their elements and
        /// shared by every caller in the process. Because the key is an XOR, the same elements in
        /// another order reach the same entry, so start and end must be given the same set.
        /// </summary>
        private static readonly Dictionary<int, OperationDeltaBuilder> s_builders = new Dictionary<int, OperationDeltaBuilder>();

        /// <summary>
        /// Holds keys whose builder was removed by CancelOperation; each mark is removed again by
        /// the next end call that finds no builder for that key.
        /// </summary>
        private static readonly HashSet<int> s_cancels = new HashSet<int>();

        /// <summary>
        /// 标记操作的开始。
        /// </summary>
        /// <param name="elements">指定操作的元素列表。</param>
        /// <remarks>
        /// 此方法的功能如下：
        /// 1. 标记 ElementOperation 的开始；
        /// 2. 该方法被调用后，元素的每次属性修改都会记录到操作队列中；
        /// 
        /// 注意：微软规定不能重复调用此方法。前一次 StartOperation 必须有对应的 EndOperation 或 CancelOperation 调用。
        /// 此处参考 DataGrid.BeginEdit()
        /// </remarks>
        public static void StartOperation(this IEnumerable<Element> elements)
        {
            if (elements is null)
                throw new ArgumentNullException(nameof(elements));

            var builder = new OperationDeltaBuilder(elements);
            var key = HashCodeHelper.CombineHashCode(builder.Elements);

            // 为了逻辑上的稳健性，首先删除可能的列表，再插入到操作列表中。
            s_builders.Remove(key);
            // Because of the removal above, a second start for the same key replaces the open
            // builder, together with its recorded changes, without error.
            s_builders.Add(key, builder);
        }

        /// <summary>
        /// 标记操作的开始。
        /// </summary>
        /// <param name="element">指定操作的元素。</param>
        /// <remarks>
        /// 此方法的功能如下：
        /// 1. 标记 ElementOperation 的开始；
        /// 2. 该方法被调用后，元素的每次属性修改都会记录到操作队列中；
        /// </remarks>
        public static void StartOperation(this Element element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            StartOperation(new[] { element });
        }

        /// <summary>
        /// 标记操作的结束。
        /// </summary>
        /// <param name="elements">指定操作的元素列表。</param>
        /// <remarks>
        /// 此方法的功能如下：
        /// 1. 标记 ElementOperation 的结束；
        /// 2. 将记录的修改作为撤消操作插入到撤消恢复队列中；
        /// </remarks>
        public static void EndOperation(this IEnumerable<Element> elements)
        {
            if (elements is null)
                throw new ArgumentNullException(nameof(elements));

            // Returns early only when the operation was cancelled: the call consumes the cancel
            // mark and reports true. A found builder and no builder at all both give false, and
            // the method continues.
            if (TryGetOperationBuilder(HashCodeHelper.CombineHashCode(elements), out var builder))
                return;

            // Returns null when no builder is open for the key, so ending an operation that was
            // never started does nothing; builder is then null but is not used.
            var op = EndAndGetOperation(elements);
            if (op is null)
                return;

            // builder is non-null here, because a null builder makes EndAndGetOperation return
            // null. The slide comes from the first element only, and EndAndGetOperation has
            // already thrown if that slide was null.
            var slide = GetParentSlide(builder.Elements);
            var board = GetParentBoard(slide);
            var undo = board?.UndoRedoProvider;

            // Reached when the slide has no Board ancestor or the board has no undo provider. By
            // then the builder is removed and the finished event has fired, so the recorded
            // changes are not kept anywhere.
            if (undo == null)
            {
                throw new InvalidOperationException(
                    $"找不到元素可用的撤消恢复操作。" +
                    $"\r\nBoard: {GetParentBoard(slide)?.ToString() ?? "null"}" +
                    $"\r\nUndoRedoProvider: {undo?.ToString() ?? "null"}" +
                    $"\r\n元素: {string.Join(", ", builder.Elements.Select(x => x.GetType().Name))}");
            }

            // Inserted after the event has been raised; callers of DoAndGetOperation get the same
            // operation without this insertion.
            undo.Insert(op);
        }

        private static ElementOperationBase EndAndGetOperation(this IEnumerable<Element> elements)
        {
            if (elements is null)
                throw new ArgumentNullException(nameof(elements));

            var key = HashCodeHelper.CombineHashCode(elements);

            if (TryGetOperationBuilder(key, out var builder))
                return null;

            if (builder == null)
                return null;

            // The builder is removed before the slide check, so an element without a slide throws
            // but still leaves no open operation behind.
            s_builders.Remove(key);
            var deltas = builder.ToElementDeltaArray();

            var slide = GetParentSlide(builder.Elements);

            if (slide == null)
            {
                throw new InvalidOperationException(
                    "试图为不在 Slide 上的元素添加撤消操作。"
                    + $"\r\n元素: {string.Join(", ", builder.Elements.Select(x => x.GetType().Name))}");
            }

            slide.RaiseElementChangedEventFinally(deltas);
            // The finished event is raised before the operation object is built from the slide and
            // the same delta array.
            return new ElementsDeltaOperation(slide, deltas);
        }

        /// <summary>
        /// Returns true only when no builder is open for the key and a cancel mark exists; it
        /// removes that mark so it counts once. Otherwise it returns false, with builder set to the
        /// open builder or to null. Example: start, cancel, end gives true at the end, while start,
        /// cancel, start, end finds the new builder and leaves the mark in place.
        /// </summary>
        private static bool TryGetOperationBuilder(int key, out OperationDeltaBuilder builder)
        {
            if (!s_builders.TryGetValue(key, out builder))
            {
                if (s_cancels.Contains(key))
                {
                    s_cancels.Remove(key);
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// 标记操作的结束。
        /// </summary>
        /// <param name="element">指定操作的元素。</param>
        /// <remarks>
        /// 此方法的功能如下：
        /// 1. 标记 ElementOperation 的结束；
        /// 2. 将记录的修改作为撤消操作插入到撤消恢复队列中；
        /// </remarks>
        public static void EndOperation(this Element element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            EndOperation(new[] { element });
        }

        private static ElementOperationBase EndAndGetOperation(this Element element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            return EndAndGetOperation(new[] { element });
        }

        /// <summary>
        /// 开始并同步结束对制定元素集合的操作。
        /// </summary>
        /// <param name="elements">被绘制的元素集合。</param>
        /// <param name="operate">绘制操作。</param>
        public static void DoOperation(this IEnumerable<Element> elements,
            Action<Element> operate)
        {
            if (elements is null)
                throw new ArgumentNullException(nameof(elements));

            // Materialises the sequence once so that start, the action and end see the same items
            // in the same order; an array is used as it is.
            var es = elements as Element[] ?? elements.ToArray();
            StartOperation(es);
            // If operate throws, EndOperation is not reached, and the builder stays open until a
            // later start with the same key replaces it or a cancel removes it.
            es.ForEach(operate);
            EndOperation(es);
        }

        /// <summary>
        /// 开始并同步结束对制定元素集合的操作。
        /// </summary>
        /// <typeparam name="T">元素类型。</typeparam>
        /// <param name="elements">被绘制的元素集合。</param>
        /// <param name="operate">绘制操作。</param>
        public static void DoOperation<T>(this IEnumerable<Element> elements,
            Action<T> operate)
        {
            if (elements is null)
                throw new ArgumentNullException(nameof(elements));

            var es = elements as Element[] ?? elements.ToArray();
            StartOperation(es);
            // Cast<T> throws InvalidCastException for an element that is not a T, after
            // StartOperation has already opened the builder.
            es.Cast<T>().ForEach(operate);
            EndOperation(es);
        }

        /// <summary>
        /// 开始并同步结束对制定元素集合的操作。
        /// </summary>
        /// <typeparam name="T">元素类型。</typeparam>
        /// <param name="elements">被绘制的元素集合。</param>
        /// <param name="operate">绘制操作。</param>
        public static void DoOperation<T>(this IEnumerable<T> elements,
            Action<T> operate)
            where T : Element
        {
            if (elements is null)
                throw new ArgumentNullException(nameof(elements));

            // Resolves to the overload taking IEnumerable<Element> and Action<T>, which casts each
            // element back to T.
            DoOperation(elements.Cast<Element>(), operate);
        }

        /// <summary>
        /// 开始并同步结束对制定元素的操作。
        /// </summary>
        /// <typeparam name="T">元素类型。</typeparam>
        /// <param name="element">被绘制的元素。</param>
        /// <param name="operate">绘制操作。</param>
        public static void DoOperation<T>(this Element element,
            Action<T> operate)
            where T : Element
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            StartOperation(element);
            // The direct cast throws InvalidCastException when the element is not a T, after the
            // operation has been started.
            operate((T)element);
            EndOperation(element);
        }

        /// <summary>
        /// 开始并同步结束对制定元素的操作。
        /// </summary>
        /// <typeparam name="T">元素类型。</typeparam>
        /// <param name="element">被绘制的元素。</param>
        /// <param name="operate">绘制操作。</param>
        public static void DoOperation<T>(this T element,
            Action<T> operate)
            where T : Element
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            // The cast to Element makes this call bind to the Element, Action<T> overload instead
            // of calling itself.
            DoOperation((Element)element, operate);
        }

        /// <summary>
        /// 开始并同步结束对制定元素的操作。
        /// </summary>
        /// <param name="element">被绘制的元素。</param>
        /// <param name="operate">绘制操作。</param>
        public static void DoOperation(this Element element,
            Action<Element> operate)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            StartOperation(element);
            operate(element);
            EndOperation(element);
        }

        /// <summary>
        /// 开始并同步结束对制定元素的操作。
        /// </summary>
        /// <param name="element">被绘制的元素。</param>
        /// <param name="operate">绘制操作。</param>
        public static ElementOperationBase DoAndGetOperation(this Element element,
            Action<Element> operate)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            StartOperation(element);
            operate(element);
            // Returns the operation instead of inserting it into the undo provider, so the caller
            // decides where it goes. The result is null when the operation was cancelled or never
            // started, and the finished event is still raised.
            return EndAndGetOperation(element);
        }

        /// <summary>
        /// 强制结束操作记录。
        /// </summary>
        public static void CancelOperation(this IEnumerable<Element> elements)
        {
            if (elements is null)
                throw new ArgumentNullException(nameof(elements));

            var key = HashCodeHelper.CombineHashCode(elements);

            // A cancel mark is added only for an open operation, so cancelling a set that was not
            // started, or was already ended, changes nothing and raises no event.
            if (s_builders.ContainsKey(key))
            {
                s_builders.Remove(key);
                s_cancels.Add(key);
            }
        }

        /// <summary>
        /// 强制结束操作记录。
        /// </summary>
        public static void CancelOperation(this Element element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            CancelOperation(new[] { element });
        }

        #endregion

        #region Parent

        private static Slide GetParentSlide(IEnumerable<Element> elements)
        {
            // The slide of the first element stands for the whole set; First throws
            // InvalidOperationException on an empty sequence.
            return GetParentSlide(elements.First());
        }

        private static Slide GetParentSlide(Element element)
        {
            return Slide.GetSlide(element);
        }

        private static Board GetParentBoard(Slide slide)
        {
            return slide.VisualAncestor<Board>();
        }

        #endregion

        [Conditional("DEBUG")]
        private static void CheckElements(IEnumerable<Element> elements)
        {
            var slide = GetParentSlide(elements.First());

            foreach (var element in elements)
            {
            }
        }
    }
}
