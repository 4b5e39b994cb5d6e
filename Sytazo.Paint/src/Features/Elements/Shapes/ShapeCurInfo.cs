/*
 * Supplies shared constants for shapes: pack URI strings for the drag, add-node, hover and move
 * cursor files, plus default fill, stroke and free-shape stroke brushes built from one colour
 * value. All are static readonly fields, set once when their class is initialized.
 */
using System.Windows.Input;

using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 提供一些形状相关的光标信息的变量
    /// </summary>
    public static class ShapeCurInfo
    {
        /// <summary>
        /// Points into the resources of the assembly that defines Element, with {0} taken by the
        /// cursor file name. This field must stay above the cursor fields: static initializers run
        /// in text order, and a null format would make string.Format throw.
        /// </summary>
        private static readonly string CursorUriFormat = "pack://application:,,,/" + typeof( Sytazo.Paint.Framework.Element )
        .Assembly.GetName().Name + ";component/Resources/Cursor/{0}";

        /// <summary>
        /// 拖动光标图片地址
        /// </summary>
        public static readonly string DragCur = string.Format( CursorUriFormat, "DragNode.cur" );

        /// <summary>
        /// 添加节点光标
        /// </summary>
        public static readonly string AddNodeCur = string.Format( CursorUriFormat, "AddNode.cur" );

        /// <summary>
        /// 悬浮光标图片地址
        /// </summary>
        public static readonly string HoverCur = string.Format( CursorUriFormat, "DrawFreeCur.cur" );

        /// <summary>
        /// 移动光标地址
        /// </summary>
        public static readonly string MoveCur = string.Format( CursorUriFormat, "Move.cur" );

    }

    /// <summary>
    /// 提供形状的默认信息
    /// </summary>
    public static class ShapeDefaultInfo
    {
        /// <summary>
        /// 默认的填充颜色
        /// </summary>
        public static readonly SolidColorBrush DefaultFill = Sytazo.Windows.Media.BrushCreator.GetOrCreate("#FF166ee1");

        /// <summary>
        /// 默认的线框和轮廓颜色
        /// </summary>
        public static readonly SolidColorBrush DefaultStroke = Sytazo.Windows.Media.BrushCreator.GetOrCreate("#FF166ee1");
    }

    /// <summary>
    /// 提供自由形形状通用的属性
    /// </summary>
    public static class FreeShapeInfo
    {
        /// <summary>
        /// 自由形形状默认的笔触颜色
        /// </summary>
        public static readonly SolidColorBrush FreeStroke = Sytazo.Windows.Media.BrushCreator.GetOrCreate("#FF166ee1");
    }

}
