/*
 * Keeps an owner's extensions and tells each one when it joins or leaves that owner. The
 * Collection<T> hooks call Attached with the owner once an item is inserted or swapped in. They
 * call Detached once an item is removed, replaced or cleared, so callers only add and remove
 * items. The helper class looks up one extension of a given type in such a collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示 <see cref="IExtension{T}"/> 的集合。
    /// </summary>
    /// <typeparam name="T">可扩展的对象的类型。</typeparam>
    public class ExtensionCollection<T>:Collection<IExtension<T>> where T : IExtensible<T>
    {
        /// <summary>
        /// The owner passed to every Attached and Detached call. Being readonly, it stays the same
        /// for the collection's lifetime.
        /// </summary>
        private readonly T _owner;


        /// <summary>
        /// 初始化 <see cref="ExtensionCollection{T}"/> 类的新实例。
        /// </summary>
        /// <param name="owner">将要操作该实例的父级别对象。</param>
        public ExtensionCollection(T owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// 初始化 <see cref="ExtensionCollection{T}"/> 类的新实例。
        /// </summary>
        /// <param name="owner">将要操作该实例的父级别对象。</param>
        /// <param name="list"><see cref="IList{T}"/> 类型的实例支持包装到该类型。</param>
        public ExtensionCollection([NotNull]IList<IExtension<T>> list, T owner) : base(list)
        {
            // Items already in the wrapped list are not passed to Attached here. Only items
            // inserted later get attached.
            _owner = owner;
        }

        protected override void InsertItem(int index, IExtension<T> item)
        {
            // The item is stored before Attached runs, so if Attached throws, the item remains in
            // the collection.
            base.InsertItem(index, item);
            item.Attached(_owner);
        }

        protected override void SetItem(int index, IExtension<T> item)
        {
            // The outgoing item is read before the slot is overwritten, so it can still be
            // detached after the new one is stored.
            var oldItem = Items[index];
            base.SetItem(index, item);
            oldItem.Detached(_owner);
            item.Attached(_owner);
        }

        protected override void RemoveItem(int index)
        {
            var item = Items[index];
            base.RemoveItem(index);
            item.Detached(_owner);
        }

        protected override void ClearItems()
        {
            // Every item is detached while still in the list, and only then is the list emptied.
            foreach (var item in Items)
            {
                item.Detached(_owner);
            }
            base.ClearItems();
        }
    }

    public static class ExtensionCollectionHelper
    {
        /// <summary>
        /// 获取扩展集合中指定类型的扩展。
        /// </summary>
        /// <typeparam name="T">可扩展的对象的类型。</typeparam>
        /// <typeparam name="TExtension">扩展对象的类型。</typeparam>
        /// <param name="extensions">扩展集合。</param>
        /// <returns>返回第一个类型为 <typeparamref name="TExtension"/> 的扩展。</returns>
        public static TExtension GetSingleExtension<T, TExtension>([NotNull]this ExtensionCollection<T> extensions) where T : IExtensible<T> where TExtension : IExtension<T>
        {
            if (extensions == null)
            {
                throw new ArgumentNullException(nameof(extensions));
            }
            // SingleOrDefault returns default when no extension of that type is present, and
            // throws InvalidOperationException when there are two or more.
            return extensions.OfType<TExtension>().SingleOrDefault();
        }

        /// <summary>
        /// 获取扩展集合中指定类型的扩展。
        /// </summary>
        /// <typeparam name="TExtension">扩展对象的类型。</typeparam>
        /// <param name="extensions">扩展集合。</param>
        /// <returns>返回第一个类型为 <typeparamref name="TExtension"/> 的扩展。</returns>
        public static TExtension GetSingleExtension<TExtension>([NotNull]this ExtensionCollection<Element> extensions) where TExtension : IExtension<Element>
        {
            if (extensions == null)
            {
                throw new ArgumentNullException(nameof(extensions));
            }
            // Same lookup with the owner type fixed to Element, so callers name only the extension
            // type.
            return extensions.OfType<TExtension>().SingleOrDefault();
        }
    }
}
