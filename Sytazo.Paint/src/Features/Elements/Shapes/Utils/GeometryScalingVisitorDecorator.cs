using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes.Utils
{
    /// <summary>
    ///     几何图形缩放访问者装饰器
    /// </summary>
    public class GeometryScalingVisitorDecorator : IPathGeometryVisitor
    {
        /// <summary>
        ///     初始化 <see cref="GeometryScalingVisitorDecorator" />.
        /// </summary>
        /// <param name="realGeometryVisitor">真实几何访问者</param>
        /// <param name="scaleX">X 比例</param>
        /// <param name="scaleY">Y 比例</param>
        /// <param name="center">中心点</param>
        public GeometryScalingVisitorDecorator(IPathGeometryVisitor realGeometryVisitor, double scaleX, double scaleY, Point center)
        {
            // Forwards every call to the wrapped visitor in the same order, changing only points,
            // arc radii and sweep.
            InnerVisitor = realGeometryVisitor;
            _scaleX = scaleX;
            _scaleY = scaleY;
            _center = center;
        }

        private readonly double _scaleX;
        private readonly double _scaleY;
        private readonly Point _center;
        private readonly IPathGeometryVisitor InnerVisitor;

        /// <inheritdoc />
        public void Start()
        {
            InnerVisitor.Start();
        }

        /// <inheritdoc />
        public void F(bool isEvenOddOtherwiseNonzero)
        {
            InnerVisitor.F(isEvenOddOtherwiseNonzero);
        }

        /// <inheritdoc />
        public void M(Point startPoint)
        {
            InnerVisitor.M(Scale(startPoint));
        }

        /// <inheritdoc />
        public void L(Point endPoint)
        {
            InnerVisitor.L(Scale(endPoint));
        }

        /// <inheritdoc />
        public void C(Point controlPoint1, Point controlPoint2, Point endPoint)
        {
            InnerVisitor.C(Scale(controlPoint1), Scale(controlPoint2), Scale(endPoint));
        }

        /// <inheritdoc />
        public void Q(Point controlPoint, Point endPoint)
        {
            InnerVisitor.Q(Scale(controlPoint), Scale(endPoint));
        }

        /// <inheritdoc />
        public void A(Size size, double rotationAngle, bool isLargeArc, bool isClockwise, Point endPoint)
        {
            // Radii are multiplied by the scale magnitudes; negative results are clamped to
            // zero because a WPF Size rejects negative width or height.
            var width = size.Width * (_scaleX < 0D ? -_scaleX : _scaleX);
            var height = size.Height * (_scaleY < 0D ? -_scaleY : _scaleY);
            width = width < 0D ? 0D : width;
            height = height < 0D ? 0D : height;
            // A mirror on exactly one axis reverses the sweep direction, so the flag is inverted
            // only when one of the two scales is negative.
            isClockwise = (_scaleX < 0D) != (_scaleY < 0D) ? !isClockwise : isClockwise;
            InnerVisitor.A(new Size(width, height), rotationAngle, isLargeArc, isClockwise, Scale(endPoint));
        }

        /// <inheritdoc />
        public void Z()
        {
            InnerVisitor.Z();
        }

        /// <inheritdoc />
        public void Complete()
        {
            InnerVisitor.Complete();
        }
        
        private Point Scale(Point origin)
        {
            return new Point(ScaleX(origin.X), ScaleY(origin.Y));
        }

        /// <summary>
        /// A positive scale multiplies about the origin; a negative one mirrors about the centre,
        /// then multiplies by its magnitude. Example: centre X 10, scale -2, x 4 gives (20 - 4) * 2
        /// = 32.
        /// </summary>
        private double ScaleX(double x)
        {
            return _scaleX < 0D ? (2D * _center.X - x) * -_scaleX : x * _scaleX;
        }

        /// <summary>
        /// Same rule as ScaleX, on the Y axis.
        /// </summary>
        private double ScaleY(double y)
        {
            return _scaleY < 0D ? (2D * _center.Y - y) * -_scaleY : y * _scaleY;
        }
    }
}
