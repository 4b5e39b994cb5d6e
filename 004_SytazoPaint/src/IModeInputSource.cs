using System;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 模式下的输入源。
    /// </summary>
    public interface IModeInputSource
    {
        /// <summary>
        /// 附加输入事件源
        /// </summary>
        /// <param name="eventSource">事件源</param>
        /// <param name="getContainer">自定义容器获取方法</param>
        void Attach(UIElement eventSource, Func<UIElement> getContainer=null);

        /// <summary>
        /// 取消附加事件源
        /// </summary>
        void Detach();


        /// <summary>
        /// 输入按下事件
        /// </summary>
        event ModeInputEventHandler InputDown;

        /// <summary>
        /// 输入移动事件
        /// </summary>
        event ModeInputEventHandler InputMove;

        /// <summary>
        /// 输入悬停事件
        /// </summary>
        event ModeInputEventHandler InputHover;

        /// <summary>
        /// 输入抬起事件
        /// </summary>
        event ModeInputEventHandler InputUp;
    }
}
