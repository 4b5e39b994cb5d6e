/*
 * Records each Element's save info before and after a change. The builder takes the first
 * GetElementSaveInfo snapshot in its constructor. ToElementDeltaArray or ToElementDelta takes the
 * second snapshot when it is called and pairs the two in ElementDelta objects. So the builder must
 * be created before the elements are changed, and a To method called after; the "after" side
 * reflects only what has changed by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint
{

    public class ElementDelta
    {


        public ElementDelta(Element element, ElementSaveInfo before, ElementSaveInfo after)
        {
            After = after;
            Before = before;
            Element = element;
        }

        public Element Element { get; private set; }

        public ElementSaveInfo Before { get; private set; }
        public ElementSaveInfo After { get; private set; }
    }

    public class ElementDeltaBuilder
    {
        private readonly Element[] _elements;

        private readonly ElementSaveInfo[] _befores;

        public IEnumerable<Element> Elements
        {
            get
            {
                return _elements;
            }
        }

        public ElementDeltaBuilder(IEnumerable<Element> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }
            // Reads the sequence once, so the checks and snapshots below all see the same
            // elements. An empty list or one containing null is rejected.
            _elements = elements.ToArray();
            if (!_elements.Any())
            {
                throw new ArgumentException("elements 为空。");
            }
            if (_elements.Any(x => x == null))
            {
                throw new ArgumentException("elements 包含 null。");
            }
            // Snapshot i belongs to element i. ToElementDeltaArray depends on this order to pair
            // before and after.
            _befores = _elements.Select(x => x.GetElementSaveInfo()).ToArray();
        }

        public ElementDeltaBuilder(Element element) : this(new[] { element }) { }

        public ElementDelta[] ToElementDeltaArray()
        {
            var deltas = new ElementDelta[_elements.Length];
            for (int i = 0; i < _elements.Length; i++)
            {
                var element = _elements[i];
                var before = _befores[i];
                // Taken now, not at construction, so it holds the element's state at the moment
                // the delta is requested.
                var after = element.GetElementSaveInfo();
                deltas[i] = new ElementDelta(element, before, after);
            }
            return deltas;
        }

        public ElementDelta ToElementDelta()
        {
            // The constructor guarantees at least one element, so index 0 below exists. With more
            // than one element this throws instead of silently using only the first.
            if (_elements.Length > 1)
            {
                throw new InvalidOperationException("当前的 ElementDeltaBuilder 实例包含多个 Element 的信息，请调用 ToElementDeltaArray 方法以获取所有的信息。");
            }
            var element = _elements[0];
            var before = _befores[0];
            var after = element.GetElementSaveInfo();
            return new ElementDelta(element, before, after);
        }
    }
}
