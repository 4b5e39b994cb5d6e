using System;

namespace Sytazo.Paint
{
    /// <summary>
    /// 元素事件服务
    /// </summary>
    public interface IElementsEventSource
    {
        //元素添加事件
        event EventHandler<ElementsEventArgs> ElementsAdded;
        //元素移除事件
        event EventHandler<ElementsEventArgs> ElementsRemoved;
        //选中变更事件
        event EventHandler<ElementsEventArgs> SelectionChanged;
        //选中变更事件
        event EventHandler<ElementInnerSelectionChangedEventArgs> ElementInnerSelectionChanged;
        //元素发生变更事件
        event EventHandler<ElementsChangedEventArgs> ElementsChanged;
        //元素组合成群
        event ElementGroupChangedEventHandler ElementGrouped;
        //元素取消群组
        event ElementGroupChangedEventHandler ElementUngrouped;
    }
}
