/*
 * Draws an eraser shape as a non-interactive element whose size comes from layout, while X, Y and
 * Rotation set its place and angle through the RenderTransform. OnRender stretches the given
 * drawing to fill RenderSize. Any change to X, Y, Rotation or the size rebuilds the transform.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 橡皮擦的外观：把给定的图形缩放到 Width×Height 画出，放在 (X, Y)，绕中心旋转 Rotation 度
    /// </summary>
    public abstract class HighPrecisionEraserViewBase : FrameworkElement
    {
        private readonly Drawing _drawing;
        private double _x;
        private double _y;
        private double _rotation;

        protected HighPrecisionEraserViewBase(DrawingVisual drawingVisual)
        {
            // The drawing is shared, not the visual, so several erasers can show it at once.
            _drawing = drawingVisual.Drawing;
            // Not hit-testable, so touches on the eraser reach what lies under it.
            IsHitTestVisible = false;
            // Top-left alignment keeps layout from shifting the element, so X and Y alone set its
            // place.
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }

        public double X
        {
            get => _x;
            set { _x = value; UpdateTransform(); }
        }

        public double Y
        {
            get => _y;
            set { _y = value; UpdateTransform(); }
        }

        /// <summary>
        /// 旋转角度，单位是度
        /// </summary>
        public double Rotation
        {
            get => _rotation;
            set { _rotation = value; UpdateTransform(); }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateTransform();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect bounds = _drawing?.Bounds ?? Rect.Empty;
            // An empty or zero-sized drawing draws nothing, which also keeps the scale below from
            // dividing by zero.
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            drawingContext.PushTransform(new ScaleTransform(RenderSize.Width / bounds.Width, RenderSize.Height / bounds.Height));
            // The last pushed transform acts first: the drawing's top-left moves to the origin,
            // and then it is scaled. Example: bounds (10, 10, 20, 40) and RenderSize 40×40 give
            // scales 2 and 1, so (30, 50) maps to (20, 40) and then to (40, 40).
            drawingContext.PushTransform(new TranslateTransform(-bounds.X, -bounds.Y));
            drawingContext.DrawDrawing(_drawing);
            drawingContext.Pop();
            drawingContext.Pop();
        }

        private void UpdateTransform()
        {
            var matrix = Matrix.Identity;
            // The box is rotated about its unrotated centre and then moved by X and Y. So a 40×40
            // view at X=100, Y=50 keeps its centre at (120, 70) at any angle.
            matrix.RotateAt(Rotation, RenderSize.Width / 2, RenderSize.Height / 2);
            matrix.Translate(X, Y);
            RenderTransform = new MatrixTransform(matrix);
        }
    }
}
