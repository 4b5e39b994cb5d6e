/*
 * Keeps a list of IElement items in step with a canvas's UIElementCollection, so each insert or
 * removal at an index is repeated on the inner collection at the same index. Every item must also
 * be a UIElement. Id lookups search the inner collection, not this list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.IO.Log;


namespace Sytazo.Paint {
    /// <summary>
    /// 表示 <see cref="UIElementCollection"/> 的一种包装。
    /// </summary>
    internal class ElementCollection : Collection<IElement> {
        public ElementCollection(UIElementCollection innerCollection) {
            this._innerCollection = innerCollection;
        }

        protected override void InsertItem(int index, IElement item) {
            // The type check runs before either list changes, so a rejected item leaves both
            // collections the same length.
            if(!(item is UIElement)) {
                throw new System.ArgumentException("IElement 必须是 UIElement。");
            }

            base.InsertItem(index, item);

            try {
                _innerCollection.Insert(index, (UIElement) item);
            } catch(System.ArgumentOutOfRangeException ex) {
                LogService.WriteError(ex);
                _innerCollection.Clear();
                foreach(UIElement item2 in this) {
                    _innerCollection.Add(item2);
                }
            }
        }

        protected override void RemoveItem(int index) {
            base.RemoveItem(index);

            _innerCollection.RemoveAt(index);
        }

        internal bool ContainsId(string id) {
            return _innerCollection.Cast<IElement>().Any(element => id.Equals(element.GetId()));
        }

        internal bool ContainsById(IElement element) {
            string id = element.GetId();
            return ContainsId(id);
        }

        private readonly UIElementCollection _innerCollection;
    }
}
