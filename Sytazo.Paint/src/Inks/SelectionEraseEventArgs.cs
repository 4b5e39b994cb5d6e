using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 框选擦参数逻辑
    /// </summary>
    public class SelectionEraseEventArgs : OperationSynchronousEventArgs
    {
        /// <summary>
        /// 构造，必须声明来源的类型
        /// </summary>
        /// <param name="type"></param>
        public SelectionEraseEventArgs(SelectionEraseType type)
        {
            // EraseType is get-only, so the kind of selection erase is fixed at construction.
            EraseType = type;
        }

        /// <summary>
        /// 进行擦除的设备类型
        /// </summary>
        public DeviceType DeviceType { get; internal set; }

        /// <summary>
        /// 点击事件点
        /// </summary>
        public Point TappedPosition { get; internal set; }

        /// <summary>
        /// 矩形内墨迹的最小外接包围矩形
        /// </summary>
        public Rect ContainedBounds { get; internal set; }

        /// <summary>
        /// 包围范围的几何
        /// </summary>
        public Geometry ContainedGeometry { get; internal set; }

        /// <summary>
        /// Tells subscribers which of TappedPosition, ContainedBounds or ContainedGeometry is
        /// meaningful.
        /// </summary>
        public SelectionEraseType EraseType { get; }

        public enum SelectionEraseType
        {
            /// <summary>
            /// 点击的擦除
            /// </summary>
            Point,

            /// <summary>
            /// 矩形的擦除
            /// </summary>
            Rect,

            /// <summary>
            /// 任意轨迹的擦除
            /// </summary>
            Path
        }
    }
}
