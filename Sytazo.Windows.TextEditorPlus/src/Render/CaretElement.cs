/*
 * Draws the text caret as one straight line. Its length, thickness and brush come from the
 * CaretInfo dependency property. The property is registered with AffectsRender, so every value
 * change schedules OnRender, and SetCaretInfo is the way new values arrive.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    /// 光标视图
    /// </summary>
    internal class CaretElement : FrameworkElement
    {
        #region DependencyProperty

        private static readonly DependencyProperty CaretInfoProperty =
            DependencyProperty.Register("CaretInfo", typeof(CaretInfo), typeof(CaretElement),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private CaretInfo CaretInfo
        {
            get
            {
                return (CaretInfo)GetValue(CaretInfoProperty);
            }
            set
            {
                SetValue(CaretInfoProperty, value);
            }
        }
        #endregion

        internal CaretElement()
        {
            // Aliased edges and device-pixel snapping keep the thin caret line sharp instead of
            // smeared across two pixel columns.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            SnapsToDevicePixels = true;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var caretInfo = CaretInfo;
            var startPoint = new Point();
            Point endPoint;
            GuidelineSet guideLines;
            switch (caretInfo.ArrangingType)
            {
                case ArrangingType.Horizontal:
                    // A horizontal arrangement gives an upright caret drawn at x = 0 with pen
                    // thickness Bounds.Width, so the stroke straddles the axis. The guideline at
                    // -(Width / 2) snaps its left edge: a Width of 2 spans -1 to 1, with the
                    // guideline at -1.
                    guideLines = new GuidelineSet(new double[1] { -(caretInfo.Bounds.Width / 2) }, null);
                    drawingContext.PushGuidelineSet(guideLines);
                    endPoint = new Point(0, caretInfo.Bounds.Height);
                    break;
                case ArrangingType.VerticalLeftToRight:
                case ArrangingType.VerticalRightToLeft:
                    // Vertical arrangements turn the caret into a flat line of length Bounds.Width
                    // and thickness Bounds.Height, snapped on the y axis in the same way.
                    guideLines = new GuidelineSet(null, new double[1] { -(caretInfo.Bounds.Height / 2) });
                    drawingContext.PushGuidelineSet(guideLines);
                    endPoint = new Point(caretInfo.Bounds.Width, 0);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var thickness = caretInfo.ArrangingType == ArrangingType.Horizontal ? caretInfo.Bounds.Width : caretInfo.Bounds.Height;
            drawingContext.DrawLine(new Pen(caretInfo.Brush, thickness), startPoint, endPoint);
            // Pops the single guideline set pushed in the switch; the default case throws before
            // any push.
            drawingContext.Pop();
        }

        internal void SetCaretInfo(CaretInfo caretInfo)
        {
            // Clearing first forces a real property change even when the same CaretInfo instance
            // is passed again, because WPF ignores a set to an equal value; the caret is therefore
            // redrawn.
            CaretInfo = null;
            CaretInfo = caretInfo;
        }
    }
}
