using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// 元素的增量构建器，当 <see cref="Element"/> 有且仅有一个属性变化会变更时，在某些情况可以使用才类实例进行构建
    /// </summary>
    public class ElementDeltaBuilder
    {
        private readonly Element[] _elements;

        private readonly ElementSaveInfo[] _elementsOld;

        /// <summary>
        /// 所有要创建 <see cref="ElementDelta"/> 的元素
        /// </summary>
        public IEnumerable<Element> Elements => _elements;

        /// <summary>
        /// 创建 ElementDeltaBuilder 的实例
        /// </summary>
        /// <param name="elements">要构建的元素数组，该数组需要在后续调用 ToElementDelta 时保持不变</param>
        /// <exception cref="ArgumentNullException">如果 <paramref name="elements"/> 为 null ，则引发 <see cref="ArgumentException"/>。</exception>
        /// <exception cref="ArgumentException">如果 <paramref name="elements"/> 为空或包含 null ，则引发 <see cref="ArgumentException"/>。</exception>
        public ElementDeltaBuilder(IEnumerable<Element> elements)
        {
            if (elements == null) throw new ArgumentNullException(nameof(elements));

            // The input is copied to an array once, so a lazy sequence is enumerated only here and
            // later changes to the caller's collection do not shift the pairing with the saved
            // states.
            _elements = elements.ToArray();
            if (!_elements.Any()) throw new ArgumentException("elements 为空。");
            // This check runs after the copy, so a sequence that yields null fails here rather
            // than inside GetElementSaveInfo below.
            if (_elements.Any(x => x == null)) throw new ArgumentException("elements 包含 null。");

            // These are the "before" states, taken at construction time; index i here always
            // matches index i of _elements.
            _elementsOld = _elements.Select(x => x.GetElementSaveInfo()).ToArray();
        }

        /// <summary>
        /// 创建 ElementDeltaBuilder 的实例
        /// </summary>
        /// <param name="element">要构建的元素</param>
        /// <exception cref="ArgumentNullException">如果 <paramref name="element"/> 为 null ，则引发 <see cref="ArgumentException"/>。</exception>
        public ElementDeltaBuilder(Element element) : this(new[] { element })
        {
        }

        /// <summary>
        /// 增量构建器构建 <see cref="ElementDelta"/>
        /// </summary>
        /// <returns>元素的增量构建器构建元素的增量</returns>
        public ElementDelta[] ToElementDeltaArray()
        {
            // Each call takes a fresh "after" snapshot, so calling again later yields deltas
            // against the same old state but a newer current state.
            var elementDeltaArray = new ElementDelta[_elements.Length];

            for (var i = 0; i < _elements.Length; i++)
            {
                var element = _elements[i];
                var elementsOld = _elementsOld[i];

                var elementNow = element.GetElementSaveInfo();
                elementDeltaArray[i] = new ElementDelta(element, elementsOld, elementNow);
            }

            return elementDeltaArray;
        }

        /// <summary>
        /// 用当前的 <see cref="Element"/> 的属性情况构建 <see cref="ElementDelta"/>，仅带有一个变化
        /// </summary>
        /// <returns>元素的增量</returns>
        /// <exception cref="System.InvalidOperationException">当前的 <see cref="ElementDeltaBuilder"/> 实例包含多个 Element 的信息。</exception>
        public ElementDelta ToElementDelta()
        {
            // An empty array cannot reach this point because the constructor rejects it, so index
            // 0 always exists.
            if (_elements.Length > 1)
            {
                throw new InvalidOperationException("当前的 ElementDeltaBuilder 实例包含多个 Element 的信息，请调用 ToElementDeltaArray 方法以获取所有的信息。");
            }

            var element = _elements[0];
            var elementsOld = _elementsOld[0];

            var elementNow = element.GetElementSaveInfo();
            return new ElementDelta(element, elementsOld, elementNow);
        }
    }
}
