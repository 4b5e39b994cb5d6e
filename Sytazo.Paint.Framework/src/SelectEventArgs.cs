/*
 * Carries the data of a drag used for rubber-band selection: the drag values copied from a
 * ModeInputDragEventArgs, plus the ids of the selected elements, an adorner id and a point in
 * slide coordinates. The three extra values have internal setters, so only this assembly fills
 * them in, while handlers elsewhere read them.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 框选事件参数。
    /// </summary>
    public class SelectEventArgs : ModeInputDragEventArgs
    {
        /// <summary>
        /// 选中的元素Id
        /// </summary>
        private List<string> selectedElementIds;

        /// <summary>
        /// 画布框选框的标识符
        /// </summary>
        private string adornerId;

        /// <summary>
        /// 在画布内的坐标
        /// </summary>
        private Point pointInSlide;
        
        /// <summary>
        /// 创建一个 框选事件参数。
        /// </summary>
        public SelectEventArgs(ModeInputDragEventArgs modeInputArgs)
            : this(modeInputArgs.Id, modeInputArgs.Type, modeInputArgs.Button, modeInputArgs.OriginPosition, modeInputArgs.Position, modeInputArgs.OffsetToOrigin, modeInputArgs.OffsetToLast)
        {
            
        }

        /// <summary>
        /// 创建一个 框选事件参数。
        /// </summary>
        public SelectEventArgs(int id, DeviceType type, DeviceButton button, Point originPosition, Point currentPosition, Vector offsetToOrigin, Vector offsetToLast)
            : base(null, id, type, button, originPosition, currentPosition, offsetToOrigin, offsetToLast, null)
        {
            // The id list starts empty rather than null, so handlers can enumerate it before any
            // element is selected. The internal setter can still replace it. The base receives
            // null for its first and last arguments, so the copying constructor carries over only
            // the seven drag values.
            this.SelectedElementIds = new List<string>();
        }
        
        /// <summary>
        ///     选中的元素Id。
        /// </summary>
        public List<string> SelectedElementIds
        {
            get { return this.selectedElementIds; }
            internal set { this.selectedElementIds = value; }
        }

        /// <summary>
        ///     画布框选框的标识符。
        /// </summary>
        public string AdornerId
        {
            get { return this.adornerId; }
            internal set { this.adornerId = value; }
        }

        /// <summary>
        ///     在画布内的坐标。
        /// </summary>
        public Point PointInSlide
        {
            get { return this.pointInSlide; }
            internal set { this.pointInSlide = value; }
        }

    }
}
