/*
 * Creates the selection-box parts used for rotation: a rotate handle centred above the box, the
 * thin line joining that handle to the box, and a small handle for moving the rotation origin.
 * Each Get method returns a new control, so every box gets its own instances. Both handle kinds
 * are tagged through SelectionBoxBehavior.SetBehavior with the TransformBehavior that dragging
 * them should trigger. The rotate handle takes its fill and stroke from two static brushes.
 */
using Sytazo.Paint.Features;
using Sytazo.Paint.Features.SelectionBoxs;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytazo.Paint.SelectionBoxs
{
    /// <summary>
    /// Builds the rotate handles and connector line shown on selection boxes.
    /// </summary>
    public static class GeneralCornerProvider
    {
        /// <summary>
        /// 获取通用的选择框顶部的旋转控件
        /// </summary>
        public static SelectionBoxCorner GetRotateCorner()
        {
            // The top margin of -23 places the handle's top 11 units above the connector line,
            // which spans from -12 to 0 relative to the box's top edge.
            var corner = new SelectionBoxCorner
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(-7.5, -23, -7.5, 0),
                Fill = FillBrush,
                Stroke = StrokeBrush,
                Cursor = CustomCursors.GetCursor(CursorStyle.Rotate),
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0)
            };
            // Tags the corner with TransformBehavior.Rotate, which marks it apart from the origin
            // handle tagged below.
            SelectionBoxBehavior.SetBehavior(corner, TransformBehavior.Rotate);
            return corner;
        }

        /// <summary>
        /// 填充颜色
        /// </summary>
        public static Brush FillBrush
        {
            // Created on first read; assigning a brush replaces it for handles made afterwards
            // only.
            get { return _fillBrush ??= BrushCreator.GetOrCreate("#7F6DBA44"); }
            set { _fillBrush = value; }
        }

        /// <summary>
        /// 描边颜色
        /// </summary>
        public static Brush StrokeBrush
        {
            // Built lazily in the same way as FillBrush. A value assigned here is used only by
            // handles created afterwards.
            get { return _strokeBrush ??= BrushCreator.GetOrCreate("#6DBA44"); }
            set { _strokeBrush = value; }
        }

        /// <summary>
        /// 获取一个通用的连接旋转按钮与选择框的线段
        /// </summary>
        public static Rectangle GetRotationLine()
        {
            // A height of 12 with a top margin of -12 makes the line's bottom end exactly at the
            // box's top edge.
            var line = new Rectangle
            {
                Height = 12,
                Width = 1,
                Margin = new Thickness(-7.5, -12, -7.5, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
            };
            line.Fill = BrushStyleCreator.GetOrCreate(BrushStyle.Accent);
            //需要设置像素对齐
            line.SnapsToDevicePixels = true;
            return line;
        }

        /// <summary>
        /// 获取绕原点旋转按钮
        /// </summary>
        public static SelectionBoxCorner GetRotateOriginCorner()
        {
            // With left and top alignment, the -5 left and top margins on this 10 by 10 control
            // put its centre on the container's top-left corner. RenderTransformOrigin keeps any
            // transform applied around that centre.
            var corner = new SelectionBoxCorner()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                RenderTransformOrigin = new Point(0.5, 0.5),
                Fill = Brushes.Transparent,
                Stroke = Brushes.Transparent,
                Background = BrushStyleCreator.GetOrCreate(BrushStyle.RotateOrigin),
                Width = 10,
                Height = 10,
                Margin = new Thickness(-5, -5, 0, -5),
                SnapsToDevicePixels = true
            };
            // Tags the corner with TransformBehavior.ChangeRotateOrigin rather than Rotate.
            SelectionBoxBehavior.SetBehavior(corner, TransformBehavior.ChangeRotateOrigin);
            return corner;
        }

        /// <summary>
        /// Null until first read or assignment.
        /// </summary>
        private static Brush _fillBrush;
        private static Brush _strokeBrush;
    }
}
