/*
 * Represents a finished ink stroke as a filled vector geometry that can be moved, resized, rotated
 * and erased as an Element. Construction passes the geometry through InitStroke, which freezes the
 * brush, records the bounds and gives both the drawn Stroke and the ClipGeometry one shared
 * MatrixTransform. Later changes to Bounds, Location, Size or Rotation all go through
 * UpdateBounds. That method turns the old and new rectangles into a delta matrix from
 * MathMatrix.GetDeltaTransform and multiplies it onto the shared transform. Rendering clips to
 * ClipGeometry and fills Stroke with Foreground.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage.Standard;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Mathematics.Geometries;
using Geometry = System.Windows.Media.Geometry;
using PathGeometry = System.Windows.Media.PathGeometry;
using Point = System.Windows.Point;
using Transform = System.Windows.Media.Transform;
using Brush = System.Windows.Media.Brush;
using Matrix = System.Windows.Media.Matrix;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 矢量图形表示的墨迹
    /// </summary>
    [Sytazo.Paint.Framework.Transform(PermittedTransforms.Default)]
    public class GeometryInk : Element, ITransformSensitive, IEraseSensitive, IInk, IPermittedTransform
    {
        /// <summary>
        /// 墨迹矩形缩放
        /// </summary>
        private MatrixTransform _matrixTransform;

        /// <summary>
        /// 墨迹矩形范围
        /// </summary>
        private Rect _bounds;

        /// <summary>
        /// 矢量图
        /// </summary>
        private System.Windows.Media.Geometry _stroke;

        /// <summary>
        /// 墨迹颜色
        /// </summary>
        private System.Windows.Media.Brush _foreground;

        /// <summary>
        /// 墨迹模板
        /// </summary>
        private Geometry _clipGeometry;

        /// <summary>
        /// 老师为什么要使用动画方法来构建类型～，所以需要构建此构造方法
        /// </summary>
        protected GeometryInk()
        {
            IsErasable = true;
        }

        public GeometryInk(Geometry stroke, Brush brush, Matrix? matrix = default)
        {
            IsErasable = true;
            // ClipGeometry must be set before InitStroke, which assigns its Transform; here the
            // clip is the very stroke object passed in.
            ClipGeometry = stroke;
            InitStroke(stroke, brush, matrix);
        }

        /// <summary>
        /// 初始化墨迹方法
        /// </summary>
        /// <param name="stroke"></param>
        /// <param name="brush"></param>
        /// <param name="matrix"></param>
        protected void InitStroke(Geometry stroke, Brush brush, Matrix? matrix = default)
        {
            // Freeze throws for a brush that cannot be frozen, so the check lets such brushes be
            // used unfrozen.
            if (brush.CanFreeze)
            {
                brush.Freeze();
            }

            Foreground = brush;
            // 设置绑定矩形区域
            _bounds = stroke.Bounds;

            // An existing transform, such as one set earlier through the Transform property, is
            // kept; otherwise an explicit matrix wins over the stroke's own transform. The
            // stroke's transform must be read here, before ClipGeometry.Transform is replaced
            // below, because in the public constructor the clip and the stroke are the same
            // object.
            if (_matrixTransform is null)
            {
                _matrixTransform = new MatrixTransform() { Matrix = matrix ?? stroke.Transform.Value };
            }

            // 设置矢量画笔
            var pathStroke = PathGeometry.CreateFromGeometry(stroke);
            // Stroke and ClipGeometry end up sharing one MatrixTransform instance, so any later
            // change to Transform moves the drawn shape and its clip together.
            Stroke = pathStroke;
            Stroke.Transform = _matrixTransform;

            // 墨迹按照看来会放缩矩阵，连带形状也会按照作用到剪切路径上面
            ClipGeometry.Transform = _matrixTransform;
        }

        #region 缓存传输Transform,Location

        public override Rect Bounds
        {
            get => _bounds;
            set => UpdateBounds(value);
        }

        public override Point Location
        {
            // Location reports the top-left corner of the current bounds, so moves and resizes
            // start from the real position.
            get => _bounds.Location;
            // Moving keeps the current size and changes only the top-left corner, so UpdateBounds
            // produces a pure translation with a scale of 1.
            set => UpdateBounds(new Rect(value, Size));
        }

        /// <summary>
        /// 旋转角度
        /// </summary>
        private double _rotation;

        public override double Rotation
        {
            get => _rotation;
            set
            {
                // UpdateBounds rotates by the difference between the new value and _rotation, so
                // _rotation must still hold the old angle during the call. Going from 30 to 45
                // degrees rotates by 15 about the centre of the bounds.
                UpdateBounds(Bounds, value);

                _rotation = value;
            }
        }

        public override Matrix Transform
        {
            get => _matrixTransform.Matrix;
            set
            {
                // If no MatrixTransform exists yet, a new one is created and the setter returns
                // early; InitStroke then keeps it instead of building its own.
                if (_matrixTransform is null)
                {
                    _matrixTransform = new MatrixTransform(value);
                    return;
                }

                // Assigning an equal matrix leaves the shared transform untouched.
                if (Equals(_matrixTransform.Matrix, value))
                {
                    return;
                }

                _matrixTransform.Matrix = value;
            }
        }

        protected override Size Size
        {
            get => _bounds.Size;
            set => UpdateBounds(new Rect(Location, value));
        }

        /// <summary>
        /// 更新范围
        /// </summary>
        /// <param name="newBounds">新的范围矩形，用于缩放</param>
        /// <param name="rotation">目标旋转角度，用于缩放相关旋转</param>
        private void UpdateBounds(Rect newBounds, double? rotation = default)
        {
            // 原来的矩形范围
            var oldBounds = _bounds;

            // Without a transform there is nothing to adjust, so only the stored bounds change.
            if (_matrixTransform is not null)
            {
                var deltaTransformMatrix = MathMatrix.GetDeltaTransform(newBounds, oldBounds);

                // 缩放传入的旋转角度，围绕中心点进行缩放
                if (rotation is not null)
                {
                    var centerPoint = Sytazo.Windows.Mathematics.Geometries.Geometry2D.Center(newBounds);

                    deltaTransformMatrix.RotateAt(rotation.Value - _rotation, centerPoint.X, centerPoint.Y);
                }

                // The delta is multiplied on the right, so it acts after the existing transform,
                // in the coordinates the current bounds are measured in.
                Transform = Transform * deltaTransformMatrix;
            }

            // 设置新的范围
            _bounds = newBounds;
            // _bounds is already updated when OnBoundsChanged runs, so anything reading Bounds
            // there sees the new rectangle.
            OnBoundsChanged(oldBounds, newBounds);
            InvalidateVisual();
        }
        #endregion

        /// <summary>
        /// 矢量表示的墨迹
        /// </summary>
        public Geometry Stroke
        {
            get => _stroke;
            private set
            {
                _stroke = value;
                InvalidateVisual();
            }
        }

        public override Geometry DefineOutline(IOutlineDefinetionContext context) => Stroke;

        /// <summary>
        /// 修剪范围路径
        /// </summary>
        public override Geometry ClipGeometry
        {
            get => _clipGeometry;
            set
            {
                _clipGeometry = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// 重新绘制画刷
        /// </summary>
        public Brush Foreground
        {
            get => _foreground;
            set
            {
                _foreground = value;
                InvalidateVisual();
            }
        }

        #region 绘制笔迹动画

        /// <summary>
        /// PushClip and Pop must stay paired around DrawCore. The clip carries the shared
        /// transform, so it follows the shape when it is moved or scaled.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // 因为绘制范围可以偏移所以需要调整
            drawingContext.PushClip(ClipGeometry);

            DrawCore(drawingContext);

            // 从栈中取出绘制内容到作用中
            drawingContext.Pop();
        }

        protected virtual void DrawCore(DrawingContext drawingContext)
        {
            // The geometry is filled with Foreground and drawn with no outline pen.
            drawingContext.DrawGeometry(Foreground, null, Stroke);
        }

        #endregion

        #region Transform

        /// <summary>
        /// No work is done when a transform or an erase starts or completes.
        /// </summary>
        public void TransformStarted(TransformRoutedEventArgs args)
        {

        }

        public void TransformCompleted(TransformRoutedEventArgs args)
        {

        }

        #endregion

        #region Erase
        public void OnErasingStarted()
        {

        }

        public void OnErasingCompleted()
        {

        }

        #endregion

        /// <summary>
        /// Reports the same permitted transforms as the attribute on the class.
        /// </summary>
        PermittedTransforms IPermittedTransform.PermittedTransform => PermittedTransforms.Default;
    }

    internal static class MathMatrix
    {
        /// <summary>
        /// 获取差异矩阵
        /// </summary>
        /// <param name="newBounds"></param>
        /// <param name="oldBounds"></param>
        /// <returns></returns>
        public static Matrix GetDeltaTransform(Rect newBounds, Rect oldBounds)
        {
            // Builds a matrix that maps oldBounds onto newBounds: a scale by the size ratio
            // followed by a translation. For old (10,10,100,50) and new (20,30,200,50) the scale
            // is 2 by 1 and the offset is (20 - 10*2, 30 - 10*1) = (0, 20). Under it (10,10) lands
            // on (20,30) and (110,60) lands on (220,80).
            var result = new Matrix();

            // 将原来已经有的矢量图的大小和新的矩形进行对比生成缩放比例
            var scaleRateX = newBounds.Width / oldBounds.Width;
            // A 0/0 ratio, when the old and new sizes are both zero, gives NaN, and a non-zero
            // width over a zero width gives infinity; both are treated as no scaling.
            if (double.IsNaN(scaleRateX) || double.IsInfinity(scaleRateX))
            {
                scaleRateX = 1;
            }

            var scaleRateY = newBounds.Height / oldBounds.Height;
            if (double.IsNaN(scaleRateY) || double.IsInfinity(scaleRateY))
            {
                scaleRateY = 1;
            }

            result.Scale(scaleRateX, scaleRateY);
            // The translation is appended after the scale, so the old origin is subtracted already
            // scaled.
            result.Translate(newBounds.X - oldBounds.X * scaleRateX, newBounds.Y - oldBounds.Y * scaleRateY);

            return result;
        }
    }
}
