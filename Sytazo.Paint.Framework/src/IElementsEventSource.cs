using System;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Grouping and ungrouping each raise a pair of events: the -ing event while the change happens
    /// and the -ed event after it. Added, removed and selection events all carry ElementsEventArgs.
    /// </summary>
    public interface IElementsEventSource
    {
        /// <summary>
        /// 当元素添加时触发。
        /// </summary>
        event EventHandler<ElementsEventArgs> ElementsAdded;

        /// <summary>
        /// 当元素移除时触发。
        /// </summary>
        event EventHandler<ElementsEventArgs> ElementsRemoved;

        /// <summary>
        /// 当选中集改变时触发。
        /// </summary>
        event EventHandler<ElementsEventArgs> SelectionChanged;

        /// <summary>
        /// 元素的内部选中集改变时触发。
        /// </summary>
        event EventHandler<ElementInnerSelectionChangedEventArgs> ElementInnerSelectionChanged;

        /// <summary>
        /// 元素改变时触发，包括但不限于属性的修改和变换操作。
        /// </summary>
        event EventHandler<ElementsChangedEventArgs> ElementsChanged;

        /// <summary>
        /// 集体化时触发。
        /// </summary>
        event ElementGroupChangedEventHandler ElementGrouping;

        /// <summary>
        /// 集体化后触发。
        /// </summary>
        event ElementGroupChangedEventHandler ElementGrouped;

        /// <summary>
        /// 集体解散时触发。
        /// </summary>
        event ElementGroupChangedEventHandler ElementUngrouping;

        /// <summary>
        /// 集体解散后触发。
        /// </summary>
        event ElementGroupChangedEventHandler ElementUngrouped;
    }
}
