/*
 * Builds a shape from path mini-language data. The data is either a caller-supplied path with a
 * given size, or a PathGeometry looked up in application resources for a preset ShapeType. The
 * parsed path lives in _smallDrawer, which owns the PathGeometry and the point list copied into
 * KeyPoints. Each change (resize, mirror, redraw) ends in RedrawGeometry: it publishes that
 * geometry as BaseGeometry, splits it into one geometry per figure in Geometries and recomputes
 * Size. Resizing and mirroring first feed a clone of the current geometry through a scaling
 * decorator built over _smallDrawer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages;
using Sytazo.Paint.Features.Elements.Shapes.Utils;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    ///  支持从路径数据或者从一个Geometry对象来创建形状
    /// </summary>
    public class ShapeFromStream : ShapeBase
    {

        #region 针对非预设形状优化重绘，因为预设形状是按照宽高1来绘制的，然而自由矩形是使用坐标绘制，不存在宽高为1的情况

        /// <summary>
        /// Holds the parsed path; its PathGeometry, AllPoints, closed-segment flag and path data
        /// are the source for BaseGeometry, KeyPoints, IsClosed and GetShapePath.
        /// </summary>
        private readonly FreeShapeRenderer _smallDrawer = new FreeShapeRenderer();

        /// <summary>
        ///  当前图形所包含的几何图形
        /// </summary>
        public List<Geometry> Geometries { get; private set; } = new List<Geometry>();

        private Size _originSize;

        /// <summary>
        ///  针对这里是自由形状需要默认宽高
        /// </summary>
        public Size SizeForUnkownShape
        {
            get => _originSize;
            set => _originSize = value;
        }

        public ShapeFromStream(string path, Size shapeSize)
        {
            // A null or empty path leaves Geometries empty and BaseGeometry, Size and KeyPoints
            // unassigned.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            InitGeometry(path);
            // Assigned after InitGeometry, so the next line overwrites whatever Size
            // RedrawGeometry computed while parsing.
            SizeForUnkownShape = shapeSize;
            Size = SizeForUnkownShape;
            KeyPoints = new PointCollection(_smallDrawer.AllPoints);
        }

        /// <summary>
        /// 预设形状
        /// </summary>
        /// <param name="shapeType">形状类型</param>
        public ShapeFromStream(ShapeType shapeType)
        {
            // Set before InitGeometry so that, for any type other than FreeShape, RedrawGeometry
            // sizes the shape from the parsed bounds.
            ShapeType = shapeType;
            // 请保证有这个资源，这是设计上的固定约定
            var geometryKey = $"Geometry.{shapeType.ToString()}";
            var resourceGeometry = (PathGeometry)Application.Current.FindResource(geometryKey);
            if (resourceGeometry == null)
            {
                throw new InvalidOperationException(
                    $"{shapeType} 类型的形状不存在Geometry资源，无法创建。从 Application 资源里找不到 Key={geometryKey} 的资源");
            }

            // 构建一个小的图形几何对象，用于内部缩放图形计算关键点，但保持外部图形的引用最小化从而保持性能
            var pathGeometry = ((Geometry)resourceGeometry).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // The resource is turned into invariant-culture path text and parsed into _smallDrawer
            // like any path string, so the shape draws its own geometry rather than the resource
            // object.
            InitGeometry(pathGeometry);
            Size = _smallDrawer.PathGeometry.Bounds.Size;

            KeyPoints = new PointCollection(_smallDrawer.AllPoints);
        }

        /// <summary>
        ///  根据指定路径初始化Geometry
        /// </summary>
        /// <param name="path"></param>
        private void InitGeometry(string path)
        {
            // Parsing must fill _smallDrawer before IsClosed is read and before RedrawGeometry
            // publishes the result.
            MiniLanguageParser.Visit(path, _smallDrawer);

            //绘图形状是否是闭合的
            IsClosed = _smallDrawer.HasClosedSegments;
            RedrawGeometry();
        }

#endregion

        /// <summary>
        /// 根据缩放的比例，重新生成Geometry
        /// </summary>
        /// <param name="scaleX">x方向缩放比例</param>
        /// <param name="scaleY">y方向缩放比例</param>
        public void RefreshSize(double scaleX, double scaleY)
        {
            var decorator = new GeometryScalingVisitorDecorator(_smallDrawer, scaleX, scaleY,
                new Point(Size.Width / 2, Size.Height / 2));
            // The decorator is built over _smallDrawer, whose geometry is being rebuilt, so a
            // clone is enumerated as the source.
            PathGeometryEnumerator.Visit(_smallDrawer.PathGeometry.Clone(), decorator);
            RedrawGeometry();
        }

        public override void RefreshKeyPoints()
        {
            RedrawGeometry();
        }

        public override void RedrawGeometry()
        {
            BuildGeometry();
            // Free shapes keep their stored size; every other type takes the size of the path
            // bounds.
            Size = ShapeType == ShapeType.FreeShape
                ? SizeForUnkownShape
                : BaseGeometry.Bounds.Size;
            SetTextLocationInfo();
            InvalidateVisual();
        }

        private void BuildGeometry()
        {
            BaseGeometry = _smallDrawer.PathGeometry;
            Geometries.Clear();
            // Each figure gets its own PathGeometry carrying the base transform, so Geometries
            // follows BaseGeometry figure by figure.
            foreach (var pathFigure in _smallDrawer.PathGeometry.Figures)
            {
                var geometry = new PathGeometry();
                geometry.Figures.Add(pathFigure);
                geometry.Transform = BaseGeometry.Transform;
                Geometries.Add(geometry);
            }
        }

        /// <summary>
        ///  设置形状对称
        /// </summary>
        public override void SetSymmetry()
        {
            // IsMirror toggles only for non-free shapes, but the geometry below is flipped for
            // every type.
            if (ShapeType != ShapeType.FreeShape)
            {
                IsMirror = !IsMirror;
            }

            // A −1 horizontal scale about the centre mirrors left to right: with a width of 100, a
            // point at x 20 moves to 80.
            var decorator = new GeometryScalingVisitorDecorator(_smallDrawer, -1, 1,
                new Point(Size.Width / 2, Size.Height / 2));
            PathGeometryEnumerator.Visit(_smallDrawer.PathGeometry.Clone(), decorator);
            RedrawGeometry();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Only BaseGeometry is drawn; the per-figure Geometries list is not used when
            // rendering.
            RefreshPen(DefaultPen);
            drawingContext.DrawGeometry(Fill, DefaultPen, BaseGeometry);
        }

        public override string GetShapePath()
        {
            return _smallDrawer.GetPathData();
        }
    }
}
