using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Represents a <see cref="Mode"/> that accept composite operations.
    /// </summary>
    public abstract class CompositeMode : Mode
    {
        /// <summary>
        /// 初始化 <see cref="CompositeMode"/> 类的新实例。
        /// </summary>
        protected CompositeMode()
        {
        }

        /// <summary>
        /// 使用指定的 <see cref="ModeSettings"/> 实例初始化 <see cref="CompositeMode"/> 类的新实例。
        /// </summary>
        /// <param name="modeSettings">该模式类型的设置实例。</param>
        protected CompositeMode(ModeSettings modeSettings)
            : base(modeSettings)
        {
        }

        private List<IModeOperation> _modeOperations;

        /// <summary>
        /// 获取或设置 ModeOperation 的列表。
        /// </summary>
        protected List<IModeOperation> ModeOperations
        {
            // The list is created lazily, so the getter never returns null, even after null is
            // assigned.
            get { return _modeOperations ?? (_modeOperations = new List<IModeOperation>()); }
            set { _modeOperations = value; }
        }

        /// <summary>
        /// 触发指定的 ModeOperation 集合里面对应事件。会对每个事件的执行进行异常处理。
        /// </summary>
        /// <typeparam name="TModeOperation">ModeOperation 的类型。</typeparam>
        /// <param name="deliver">要触发的事件。</param>
        protected void DeliverEvents<TModeOperation>(Action<TModeOperation> deliver)
            where TModeOperation : class, IModeOperation
        {
            if (ModeOperations == null || !ModeOperations.Any())
            {
                return;
            }

            // Operations receive the event in list order, filtered by interface type. The helper's
            // name and message indicate that a failure in one operation is wrapped rather than
            // stopping delivery to the rest.
            ModeOperations.OfType<TModeOperation>().ForEachWithPaintException(deliver,
                $"Failed to deliver mode event for {typeof(TModeOperation).Name}.");
        }

        /// <summary>
        /// 开关 Mode 的时候触发，派发开关事件。
        /// </summary>
        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();
            // The slide is assigned to every operation before any prepare operation is switched
            // on, so OnSwitchOn can use CurrentSlide.
            this.DeliverEvents<IModeOperation>(o => o.CurrentSlide = CurrentSlide);
            this.DeliverEvents<IModePrepareOperation>(o => o.OnSwitchOn());
        }

        /// <summary>
        /// 开关 Mode 的时候触发，派发开关事件。
        /// </summary>
        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            try
            {
                // The finally block clears the slide even if a switch-off handler throws, so no
                // operation keeps a reference to a stale slide.
                this.DeliverEvents<IModePrepareOperation>(o => o.OnSwitchOff());
            }
            finally
            {
                this.DeliverEvents<IModeOperation>(o => o.CurrentSlide = null);
            }
        }

        /// <summary>
        /// 检测连续输入的开始事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            this.DeliverEvents<IModeInputPrepareOperation>(o => o.OnInputStarting(e));
        }

        /// <summary>
        /// 检测连续输入完成事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnInputCompleted(ModeInputEventArgs e)
        {
            this.DeliverEvents<IModeInputPrepareOperation>(o => o.OnInputCompleted(e));
        }

        /// <summary>
        /// 检测设备悬停事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnDeviceHover(ModeInputEventArgs e)
        {
            this.DeliverEvents<IModeHoverOperation>(o => o.OnHover(e));
        }

        /// <summary>
        /// 检测单击控件事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnElementClicked(ModeInputEventArgs e)
        {
            this.DeliverEvents<IModeTapOperation>(o => o.OnTap(e));
        }

        /// <summary>
        /// 检测控件拖动开始事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnElementDragStarted(ModeInputDragEventArgs e)
        {
            this.DeliverEvents<IModeDragOperation>(o => o.OnDragStarted(e));
        }

        /// <summary>
        /// 检测控件拖动事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnElementDragDelta(ModeInputDragEventArgs e)
        {
            this.DeliverEvents<IModeDragOperation>(o => o.OnDragDelta(e));
        }

        /// <summary>
        /// 检测控件拖动完成事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnElementDragCompleted(ModeInputDragEventArgs e)
        {
            this.DeliverEvents<IModeDragOperation>(o => o.OnDragCompleted(e));
        }

        /// <summary>
        /// 检测控件拖动取消事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnElementDragCanceled(ModeInputDragEventArgs e)
        {
            this.DeliverEvents<IModeDragOperation>(o => o.OnDragCanceled(e));
        }

        /// <summary>
        /// 检测设备按下事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            this.DeliverEvents<IModeDownMoveUpOperation>(o => o.OnDeviceDown(e));
        }

        /// <summary>
        /// 检测设备移动事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            this.DeliverEvents<IModeDownMoveUpOperation>(o => o.OnDeviceMove(e));
        }

        /// <summary>
        /// 检测设备抬起事件，派发事件。
        /// </summary>
        /// <param name="e">输入事件的事件参数。</param>
        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            this.DeliverEvents<IModeDownMoveUpOperation>(o => o.OnDeviceUp(e));
        }
    }
}
