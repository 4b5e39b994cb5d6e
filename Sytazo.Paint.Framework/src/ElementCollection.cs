/*
 * Keeps a list of Element mirrored into a UIElementCollection. Each insert, remove, replace or
 * clear on the list is repeated at the same index on the inner collection, so both hold the same
 * items in the same order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    internal class ElementCollection : Collection<Element>
    {
        private readonly UIElementCollection innerCollection;

        public ElementCollection(UIElementCollection innerCollection)
        {
            this.innerCollection = innerCollection;
        }

        protected override void InsertItem(int index, Element item)
        {
            // The base list changes first, then the inner collection at the same index.
            base.InsertItem(index, item);
            this.innerCollection.Insert(index, item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.innerCollection.RemoveAt(index);
        }

        protected override void SetItem(int index, Element item)
        {
            base.SetItem(index, item);
            this.innerCollection[index] = item;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.innerCollection.Clear();
        }

        /// <summary>
        /// Compares by Id against the inner collection's children, each cast to Element. Equals is
        /// called on id, so id must not be null.
        /// </summary>
        internal bool ContainsId([NotNull] string id)
        {
            return this.innerCollection.Cast<Element>().Any(element => id.Equals(element.Id));
        }

        /// <summary>
        /// Matches by Id rather than by reference, so a different Element with an equal Id counts
        /// as present.
        /// </summary>
        internal bool ContainsById(Element element)
        {
            var id = element.Id;
            return this.ContainsId(id);
        }
    }
}
