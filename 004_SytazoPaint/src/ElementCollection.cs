/*
 * Keeps a list of Elements and a canvas's UIElementCollection in step. Each insert, remove,
 * replace and clear first updates this list, then makes the same change at the same index in the
 * wrapped collection. Indices therefore match as long as the wrapped collection is changed only
 * through here.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示画板中最上层的无墨迹元素的容器，自动强制子元素必须是 FrameworkElement
    /// </summary>
    internal class ElementCollection : Collection<Element>
    {
        private readonly UIElementCollection _innerCollection;

        public ElementCollection(UIElementCollection innerCollection) {
            _innerCollection = innerCollection;
        }

        protected override void InsertItem(int index, Element item) {
            base.InsertItem(index, item);
            _innerCollection.Insert(index, item);
        }

        protected override void RemoveItem(int index) {
            base.RemoveItem(index);
            _innerCollection.RemoveAt(index);
        }

        protected override void SetItem(int index, Element item) {
            base.SetItem(index, item);
            _innerCollection[index] = item;
        }

        protected override void ClearItems() {
            base.ClearItems();
            _innerCollection.Clear();
        }

        internal bool ContainsId(string id) {
            // Scans the wrapped children cast to Element, so a child of another type throws
            // InvalidCastException. With any children present, a null id throws, while an empty
            // collection simply returns false.
            return _innerCollection.Cast<Element>().Any(element => id.Equals(element.Id));
        }

        internal bool ContainsById(Element element) {
            var id = element.Id;
            return ContainsId(id);
        }
    }
}
