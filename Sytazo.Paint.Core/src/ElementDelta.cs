/*
 * Records how scene elements change by pairing two SaveInfo snapshots per element.
 * ElementDeltaBuilder calls GetObjectData on every element when it is constructed.
 * ToElementDeltaArray or ToElementDelta then calls it again and builds one ElementDelta per
 * element from the stored before and the fresh after. The builder must therefore be created before
 * the elements are modified and read out afterwards. Each read-out takes a new after snapshot
 * while the before snapshots stay fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint
{
    /// 表示场景发生变更的某一项内容的具体数据。
    public class ElementDelta
    {
        /// 发生变更的场景元素。
        public IElement Element { get; private set; }

        /// 场景元素变更前的数据。
        public SaveInfo Before { get; private set; }

        /// 场景元素变更后的数据。
        public SaveInfo After { get; private set; }

        /// 创建元素变化的新实例。
        /// <param name="element"><see cref="Element"/></param>
        /// <param name="before"><see cref="Before"/></param>
        /// <param name="after"><see cref="After"/></param>
        public ElementDelta(IElement element, SaveInfo before, SaveInfo after)
        {
            // The three values are stored as given, and none of them is checked for null.
            After = after;
            Before = before;
            Element = element;
        }
    }

    /// 用于准备元素变化内容的类。
    /// 该类与 <see cref="Sytazo.Windows.Storage.SaveInfoDeltaBuilder"/> 工作原理类似，参考那里讨论的实际使用方法，
    /// 可以较快理解该类的使用方式。
    public class ElementDeltaBuilder
    {
        /// <summary>
        /// Parallel to _befores: _befores[i] is the snapshot of _elements[i] taken in the
        /// constructor.
        /// </summary>
        private readonly IElement[] _elements;
        private readonly SaveInfo[] _befores;

        /// 用于创建 <see cref="ElementDeltaBuilder"/> 实例，并保存内部状态数据的构造方法。
        /// <param name="elements">发生变化的场景元素。</param>
        public ElementDeltaBuilder(IEnumerable<IElement> elements)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");

            // Copying to an array enumerates the input once, so later changes to the caller's
            // collection do not change which elements are tracked.
            _elements = elements.ToArray();

            if (!_elements.Any())
                throw new ArgumentException("elements 为空。");
            if (_elements.Any(x => x == null))
                throw new ArgumentException("elements 包含 null。");

            // The before snapshots are taken here, at construction, in the same order as
            // _elements.
            _befores = (from x in _elements
                        select x.GetObjectData())
                        .ToArray();
        }

        /// 要监视的场景元素。
        public IEnumerable<IElement> Elements
        {
            get { return _elements; }
        }

        /// 用于创建 <see cref="ElementDeltaBuilder"/> 实例，并保存内部状态数据的构造方法。
        /// <param name="element">发生变化的场景元素。</param>
        public ElementDeltaBuilder(IElement element)
            : this(new[] { element })
        {
        }

        /// 计算出差异信息
        public ElementDelta[] ToElementDeltaArray()
        {
            var deltas = new ElementDelta[_elements.Length];

            for (int i = 0; i < _elements.Length; ++i)
            {
                var element = _elements[i];
                var before = _befores[i];
                // After is read at call time, so calling this again after further edits yields new
                // deltas against the same before snapshots.
                var after = element.GetObjectData();
                deltas[i] = new ElementDelta(element, before, after);
            }

            return deltas;
        }

        /// 计算出差异信息
        /// 如果包含多个元素，则抛出异常
        public ElementDelta ToElementDelta()
        {
            // The constructor rejects an empty input, so index 0 exists once this check passes.
            // The single-element constructor wraps a null element in an array, so it fails with
            // the "contains null" ArgumentException rather than ArgumentNullException.
            if (_elements.Length > 1)
                throw new InvalidOperationException("当前的 ElementDeltaBuilder 实例包含多个 IElement 的信息，请调用 ToElementDeltaArray 方法以获取所有的信息。");

            var element = _elements[0];
            var before = _befores[0];
            var after = element.GetObjectData();
            return new ElementDelta(element, before, after);
        }
    }
}
