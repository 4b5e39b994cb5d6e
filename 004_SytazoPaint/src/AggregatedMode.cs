/*
 * Fans every mode-level input and switch notification out to a list of input processors, then
 * hands it to the base mode, so one mode can combine several interaction behaviours. Each override
 * calls DeliverEvents. DeliverEvents visits Processors in list order through
 * ForEachWithPaintException, so every processor receives the event even when an earlier one
 * throws. The collected exceptions are thrown afterwards, and in that case the base handler is not
 * reached.
 */
using System;
using System.Collections.Generic;

namespace Sytazo.Paint
{
    /// <summary>
    /// 模式基类。该基类是一个复合模式，它合并多种不同类型事件处理的基本交互逻辑。
    /// 如：<see cref="DrawMode"/> 类是一个聚合基类，它继承此虚基类。该类封装了绘制交互的基本逻辑 
    /// , 同时也聚合以描边、橡皮、图元绘制的基本交互逻辑。
    /// </summary>
    public class AggregatedMode : Mode
    {
        /// <summary>
        /// A single failure is rethrown unchanged. This message only heads the
        /// PaintAggregateException raised when two or more processors fail.
        /// </summary>
        void DeliverEvents(Action<InputProcessor> deliver)
        {
            Processors.ForEachWithPaintException(deliver,
                $"Failed to deliver mode event for {typeof(InputProcessor).Name}.");
        }

        /// <summary>
        /// 获取聚合模式组的处理器链表。
        /// </summary>
        protected List<InputProcessor> Processors { get; private set; } = new List<InputProcessor>();

        /// <summary>
        /// 当设备按下时触发。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // Processors see the event before the base mode does; with an empty Processors list
            // only the base handler runs.
            DeliverEvents(x => x.RaiseDeviceDown(e));
            base.OnDeviceDown(e);
        }

        /// <summary>
        /// 当设备移动时触发。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            DeliverEvents(x => x.RaiseDeviceMove(e));
            base.OnDeviceMove(e);
        }

        /// <summary>
        /// 当设备弹起时触发。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            DeliverEvents(x => x.RaiseDeviceUp(e));
            base.OnDeviceUp(e);
        }

        /// <summary>
        /// 当设备移动到画板上（包括元素上）时触发。
        /// 只有鼠标支持此功能。
        /// </summary>
        /// <param name="e">设备输入事件数据。</param>
        protected override void OnDeviceHover(ModeInputEventArgs e)
        {
            DeliverEvents(x => x.RaiseDeviceHover(e));
            base.OnDeviceHover(e);
        }

        /// <summary>
        /// 切换到某个模式的时候被调用
        /// </summary>
        protected override void OnSwitchOn()
        {
            DeliverEvents(x => x.SwitchOn());
            base.OnSwitchOn();
        }

        /// <summary>
        /// 从某个模式切换到另外一个模式的时候被调用
        /// </summary>
        protected override void OnSwitchOff()
        {
            DeliverEvents(x => x.SwitchOff());
            base.OnSwitchOff();
        }
    }
}
