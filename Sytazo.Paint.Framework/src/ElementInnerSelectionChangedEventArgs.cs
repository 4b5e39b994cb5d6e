using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 内部选择改变
    /// </summary>
    public class ElementInnerSelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Root and parent are held as object, so handlers must cast them to whatever the vector
        /// content uses.
        /// </summary>
        private readonly object root;
        private readonly object parent;
        private readonly IList<object> items;

        public ElementInnerSelectionChangedEventArgs(object root, object parent, IList<object> items)
        {
            this.root = root;
            this.parent = parent;
            this.items = items;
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

        /// <summary>
        /// 矢量图的内部选择改变的元素
        /// </summary>
        public IList<object> Items => this.items;
    }
}
