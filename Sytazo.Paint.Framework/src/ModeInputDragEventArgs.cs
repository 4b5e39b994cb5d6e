using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Input;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表述一个指令输入拖动事件，用于 <see cref="Framework.Mode"/>。
    /// </summary>
    public class ModeInputDragEventArgs : ModeInputEventArgs, ICloneable
    {
        /// <summary>
        /// Origin and both offsets are stored as given. They are never derived from each other
        /// here; for example, OffsetToOrigin is not checked against current minus origin.
        /// </summary>
        private readonly Point _originPosition;
        private readonly Vector _offsetToOrigin;
        private readonly Vector _offsetToLast;

        /// <summary>
        /// 构造一个指令输入的新实例。
        /// </summary>
        /// <param name="args">输入源动作。</param>
        /// <param name="id">输入源编号。</param>
        /// <param name="type">设备类型。</param>
        ///  <param name="button">设备输入标记按键。</param>
        /// <param name="originPosition">源点位置。</param>
        /// <param name="currentPosition">当前位置。</param> 
        /// <param name="offsetToOrigin">相对于源点位置的偏移量。</param>
        /// <param name="offsetToLast">相对于上一个位置的偏移量。</param>
        /// <param name="stylusPoints">所有输入笔记点。</param>
        public ModeInputDragEventArgs([CanBeNull] InputEventArgs args, int id, DeviceType type, DeviceButton button,
            Point originPosition, Point currentPosition, Vector offsetToOrigin, Vector offsetToLast,
            IEnumerable<StylusPoint> stylusPoints)
            : base(args, id, currentPosition, type, button, stylusPoints)
        {
            // The current position is passed to the base class as Position, so the hit test is
            // done at the current point, not the origin.
            _originPosition = originPosition;
            _offsetToOrigin = offsetToOrigin;
            _offsetToLast = offsetToLast;
        }

        /// <summary>
        /// 输入源在窗口中的位置。
        /// </summary>
        public Point OriginPosition => _originPosition;

        /// <summary>
        /// 相对于源点位置的偏移量。
        /// </summary>
        public Vector OffsetToOrigin => _offsetToOrigin;

        /// <summary>
        /// 相对于上个坐标的大小。
        /// </summary>
        public Vector OffsetToLast => _offsetToLast;

        /// <summary>
        /// 根据一个设备输入参数创建 <c>ModeInputDragEventArgs</c> 的新实例。
        /// </summary>
        /// <param name="e">一个设备输入参数。</param>
        /// <param name="originPosition">拖动操作的起始位置。</param>
        /// <param name="currentPosition">拖动操作的当前位置。</param>
        /// <param name="offsetToOrigin">当前位置相对于拖动操作起始位置的偏移向量。</param>
        /// <param name="offsetToLast">当前位置相对于上一个位置的偏移向量。</param>
        /// <param name="type">输入设备类型，若为 <c>null</c> 则使用 <paramref name="e"/> 提供的值。</param>
        /// <param name="button">输入设备标记按键，若为 <c>null</c> 则使用 <paramref name="e"/> 提供的值。</param>
        /// <returns><c>ModeInputDragEventArgs</c> 的新实例。</returns>
        public static ModeInputDragEventArgs FromDeviceInput(DeviceInputEventArgs e,
            Point originPosition, Point currentPosition,
            Vector offsetToOrigin, Vector offsetToLast, DeviceType? type = null, DeviceButton? button = null)
        {
            // When type or button is null, the value from e is used. For example, type null with
            // e.Type Touch gives Touch.
            var args = new ModeInputDragEventArgs(e.OriginEventArgs, e.Id, type ?? e.Type, button ?? e.Button,
                originPosition, currentPosition, offsetToOrigin, offsetToLast, e.GetStylusPoints())
            {
                VirtualType = e.VirtualType
            };
            // Reuses the existing provider so the hit slide and element stay the same across a
            // drag. Other input has no provider, so Slide and Element read as null.
            if (e is ModeInputEventArgs modeArgs)
                args.HitTestProvider = modeArgs.HitTestProvider;
            return args;
        }
    }
}
