/*
 * Routed collection-change data for changes inside an element, adding a root object and a parent
 * object to the copied item list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    public class RoutedInnerCollectionChangedEventArgs<T> : RoutedCollectionChangedEventArgs<T>
    {
        private readonly object root;
        private readonly object parent;

        /// <summary>
        /// Root and parent are stored as given and may be null, while the items are copied by the
        /// base.
        /// </summary>
        public RoutedInnerCollectionChangedEventArgs(
            [NotNull]RoutedEvent routedEvent,
            object root,
            object parent,
            [NotNull]IList<T> items)
            : base(routedEvent, items)
        {
            this.root = root;
            this.parent = parent;
        }

        /// <summary>
        /// 矢量图根元素，返回 null 表示变化了的为矩阵的属性
        /// </summary>
        public object Root => this.root;

        /// <summary>
        /// 矢量图当前修改的父元素
        /// 对于自适应，如果为 Path 则认为是 Path ，否则为 null
        /// </summary>
        public object Parent => this.parent;
    }
}
