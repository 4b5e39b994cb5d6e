using System;
using System.Collections.Generic;
using System.Windows;
using Vector = System.Windows.Vector;

namespace Sytazo.Paint
{
    public interface ISelectionOperator : ISlideLayeredOperator
    {
        /// <summary>
        /// 放在变换基本开始之前，如果放在preview系列事件中console的Selection运算符操作的目标对象
        /// </summary>
        /// <param name="args"></param>
        void NotifyTransformStarted(TransformRoutedEventArgs args);
        /// <summary>
        /// 结束变换，统一恢复Selection的状态
        /// </summary>
        /// <param name="args"></param>
        void NotifyTransformCompleted(TransformRoutedEventArgs args);
        /// <summary>
        /// 变换进行时一直响应的方法
        /// </summary>
        void OnSelectionUpdated();
        /// <summary>
        /// 当前选中内容集合
        /// </summary>
        IList<Element> SelectedElements { get; }
        /// <summary>
        /// 是否正在变换
        /// </summary>
        bool IsTransforming { get; }
        /// <summary>
        /// 选择框
        /// </summary>
        ISelectionBox Box { get; }
        /// <summary>
        /// 相关洗选择框的 UI 元素
        /// </summary>
        UIElement Attachment { get; set; }
        /// <summary>
        /// 选择变动时引发的事件（成功变动后引发）
        /// </summary>
        event EventHandler<EventArgs> SelectionUpdated;
    }
}
