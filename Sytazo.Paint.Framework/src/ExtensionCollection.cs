/*
 * Holds an owner's extensions and tells each one when it joins or leaves. Adding calls
 * Attached(owner), and removing or clearing calls Detached(owner). Replacing an item detaches the
 * old one and attaches the new one. AddWithoutAttached appends without that call, and the helper
 * class looks up a single extension by type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows;

namespace Sytazo.Paint.Framework
{
    public class ExtensionCollection<T> : Collection<IExtension<T>> where T : IExtensible<T>
    {
        private readonly T owner;

        public ExtensionCollection(T owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The given list becomes the backing store, and items already in it get no Attached call.
        /// </summary>
        public ExtensionCollection([NotNull]IList<IExtension<T>> list, T owner)
            : base(list)
        {
            this.owner = owner;
        }

        #region Java 风格实现

        /// <summary>
        /// Returns the first extension of the type, or default when there is none; later matches
        /// are ignored.
        /// </summary>
        [CanBeNull]
        public TExtension GetExtension<TExtension>() where TExtension : IExtension<T>
        {
            return this.OfType<TExtension>().FirstOrDefault();
        }

        /// <summary>
        /// Appends through the base insert, bypassing this class's override, so Attached is not
        /// called. A null item throws.
        /// </summary>
        internal void AddWithoutAttached([NotNull] IExtension<T> item)
        {
            if (item is null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            var count = this.Count;
            base.InsertItem(count, item);
        }

        protected override void InsertItem(int index, IExtension<T> item)
        {
            // A null item is ignored rather than stored, and nothing is thrown.
            if (item != null)
            {
                base.InsertItem(index, item);
                item.Attached(this.owner);
            }
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal so it can be detached once the list no longer holds
            // it.
            IExtension<T> item = this.Items[index];
            base.RemoveItem(index);

            item.Detached(this.owner);
        }

        protected override void SetItem(int index, IExtension<T> item)
        {
            IExtension<T> oldItem = this.Items[index];
            base.SetItem(index, item);

            // The old item is detached after the new one is stored, and before the new one is
            // attached.
            oldItem.Detached(this.owner);
            item.Attached(this.owner);
        }

        protected override void ClearItems()
        {
            // Every item is detached while still in the list, and then the list is emptied.
            foreach (var item in this.Items)
            {
                item.Detached(this.owner);
            }

            base.ClearItems();
        }

        #endregion
    }

    #region 用于 c# 代码块中

    public static class ExtensionCollectionHelper
    {
        public static TExtension GetSingleExtension<T, TExtension>([NotNull]this ExtensionCollection<T> extensions)
            where T : IExtensible<T>
            where TExtension : IExtension<T>
        {
            if (extensions is null)
            {
                throw new ArgumentNullException(nameof(extensions));
            }

            // SingleOrDefault returns default when no extension has the type and throws
            // InvalidOperationException when more than one does.
            return extensions.OfType<TExtension>().SingleOrDefault();
        }

        /// <summary>
        /// The same lookup for element extensions, so callers do not have to name the owner type.
        /// </summary>
        public static TExtension GetSingleExtension<TExtension>([NotNull]this ExtensionCollection<Element> extensions)
            where TExtension : IExtension<Element>
        {
            if (extensions is null)
            {
                throw new ArgumentNullException(nameof(extensions));
            }

            return extensions.OfType<TExtension>().SingleOrDefault();
        }
    }

    #endregion
}
