/*
 * Provides the common base for drawn shapes: it holds a shape's key points in local coordinates,
 * builds an outline geometry from them, renders it with a pen kept in step with dependency
 * properties, and converts the shape to and from a storage save record. Assigning non-empty
 * KeyPoints runs RefreshKeyPoints, which shifts the points so their bounding box starts at the
 * origin, sets Size, calls the subclass hooks for its own points, text box and control points,
 * rebuilds BaseGeometry and clears the cached save path and geometry. Callbacks for thickness,
 * arrows and dash settings lead back into pen refresh, key-point refresh or a border-change
 * request. GetSaveInfo fills the path and geometry caches lazily, and SetSaveInfo writes them back
 * last.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Threading;
using DashStyle = System.Windows.Media.DashStyle;
using DashStyles = System.Windows.Media.DashStyles;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes {
    /// <summary>
    /// Subclasses add shape-specific behaviour through the empty virtual hooks (RefreshOwnPoints,
    /// ClearAndSetControlPoints, OnBorderChanged, SetGeometrySaveInfo and others). This base class
    /// decides when those hooks run, so an override may be called from inside a refresh rather than
    /// on its own.
    /// </summary>
    public abstract class ShapeBase : FrameworkElement {
        /// <summary>
        /// 箭头是否为虚线。null表示自动计算
        /// </summary>
        public static readonly DependencyProperty IsArrowDashProperty = DependencyProperty.Register(
            "IsArrowDash", typeof(bool?), typeof(ShapeBase), new PropertyMetadata(default(bool?),
                IsArrowDashChanged));

        /// <summary>
        /// A change to arrow dashing only affects the arrow pen, so this callback repaints and
        /// requests a border change without refreshing key points.
        /// </summary>
        private static void IsArrowDashChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is not ShapeBase shapeBase) {
                return;
            }

            shapeBase.InvalidateVisual();
            shapeBase.BorderChangedDispatcherRequiring.Require();
        }

        /// <summary>
        /// Built in the constructor around OnBorderChanged. The dash-style, arrow and arrow-dash
        /// callbacks call Require on it instead of calling OnBorderChanged directly.
        /// </summary>
        private DispatcherRequiring BorderChangedDispatcherRequiring { get; }

        protected static readonly Pen EnhancePen = new Pen(Brushes.Transparent, 15);

        /// <summary>
        /// Backing field for BaseGeometry. RedrawGeometry replaces it, OnRender draws it,
        /// GetRenderBounds measures it and GetShapePath serializes it.
        /// </summary>
        private Geometry baseGeometry;

        private PointCollection keyPoints;

        /// <summary>
        /// Cache of the serialized outline from GetShapePath. GetSaveInfo fills it lazily,
        /// RefreshKeyPoints clears it through DropGeometryCache, and SetSaveInfo overwrites it with
        /// the loaded value.
        /// </summary>
        private string path;

        /// <summary>
        /// Cache of the save geometry from GetGeometrySaveInfo. It is kept in step with the path
        /// cache by the same three methods.
        /// </summary>
        private Sytazo.Storage.Standard.Geometry geometry;

        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(ShapeBase),
                new PropertyMetadata(ShapeDefaultInfo.DefaultFill, FillChanged));

        /// <summary>
        /// Stroke defaults to transparent and StrokeThickness to zero, so a new shape draws no
        /// visible outline until both are set.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(ShapeBase),
                new PropertyMetadata(Brushes.Transparent, StrokeChanged));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(ShapeBase),
                new PropertyMetadata(0.0d, StrokeThicknessChanged));

        public static readonly DependencyProperty DashStyleTypeProperty =
            DependencyProperty.Register("DashStyleType", typeof(DashStyleType), typeof(ShapeBase),
                new PropertyMetadata(DashStyleType.None,
                    DashStyleTypeChanged));

        /// <summary>
        /// Registered under the name "DashStyle" to back the obsolete LineType property. Its
        /// callback goes through SetDashStyle(LineType), which also writes StartArrow and EndArrow.
        /// </summary>
        public static readonly DependencyProperty PropertyTypeProperty =
            DependencyProperty.Register("DashStyle", typeof(LineType), typeof(ShapeBase),
                new PropertyMetadata(LineType.None, DashStyleChanged));

        /// <summary>
        /// Both arrow properties share ArrowTypeChanged, because the arrow heads change the point
        /// set and not just the pen.
        /// </summary>
        public static readonly DependencyProperty StartArrowProperty =
            DependencyProperty.Register("StartArrow", typeof(ArrowType), typeof(ShapeBase),
                new PropertyMetadata(ArrowType.None, ArrowTypeChanged));

        public static readonly DependencyProperty EndArrowProperty =
            DependencyProperty.Register("EndArrow", typeof(ArrowType), typeof(ShapeBase),
                new PropertyMetadata(ArrowType.None, ArrowTypeChanged));

        /// <summary>
        /// Null means automatic. GetPenLineCap picks the cap, and the pen refresh methods fall back
        /// to Round (body) or Miter (arrows) for the join.
        /// </summary>
        public static readonly DependencyProperty LineCapProperty = DependencyProperty.Register("LineCap",
            typeof(PenLineCap?), typeof(ShapeBase),
            new PropertyMetadata(default(PenLineCap?), OnPenLineCapChanged));

        public static readonly DependencyProperty LineJoinProperty =
            DependencyProperty.Register("LineJoin", typeof(PenLineJoin?), typeof(ShapeBase),
                new PropertyMetadata(default(PenLineJoin?), OnPenLineJoinChanged));


        #region Annotation

        /// <summary>
        /// 图形的大致尺寸
        /// </summary>
        protected Geometry BaseGeometry {
            get { return this.baseGeometry; }
            set { this.baseGeometry = value; }
        }

        /// <summary>
        /// 图形大小
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// 编辑点
        /// </summary>
        public int EditIndex { get; set; }

        /// <summary>
        /// 图形方式
        /// </summary>
        public ShapeType ShapeType { get; set; }

        /// <summary>
        /// 文本编辑框的位置信息
        /// </summary>
        public TextEditorLocationInfo TextLocationInfo { get; set; }

        /// <summary>
        /// 内联图形边框通知
        /// </summary>
        public event EventHandler ShapeStrokeChanged;

        /// <summary>
        /// 图形不透明度/
        /// </summary>
        public virtual double ShapeOpacity {
            get { return Opacity; }
            set { Opacity = value; }
        }

        /// <summary>
        /// 图形当前不透明度
        /// </summary>
        public double ShapeCurrentOpacity { get; set; }

        /// <summary>
        /// 图形关键点（用于保存文件，生成的点至少3个）
        /// </summary>
        [NotNull]
        public PointCollection KeyPoints {
            get => this.keyPoints;
            // A non-empty collection is normalized at once by RefreshKeyPoints, which rewrites the
            // points inside the same collection instance the caller passed in. An empty collection
            // is stored without a refresh because it has no bounds to compute.
            set {
                this.keyPoints = value;
                if (value.Count > 0) {
                    RefreshKeyPoints();
                }
            }
        }

        /// <summary>
        /// 不是关键点但是参与渲染计算的控制点
        /// </summary>
        public Dictionary<int, Point> ControlPoints { get; set; }

        /// <summary>
        /// 是否为封闭类型
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// 是否包含箭头
        /// </summary>
        public bool IsContainArrow { get; set; }

        /// <summary>
        /// 图形是否包含文字
        /// </summary>
        public bool IsContainText { get; set; }

        /// <summary>
        /// 图形渲染起始位置
        /// </summary>
        public Point OffsetXy { get; set; }

        /// <summary>
        /// 是否镜像显示
        /// </summary>
        public bool IsMirror { get; set; }

        /// <summary>
        /// 箭头是否为虚线。null表示自动计算
        /// </summary>
        public bool? IsArrowDash {
            get { return (bool?) GetValue(IsArrowDashProperty); }
            set { SetValue(IsArrowDashProperty, value); }
        }

        #endregion

        #region BaseMethod

        /// <summary>
        /// 图形类基础
        /// </summary>
        protected ShapeBase() {
            // Runs while IsClosed is still false and DefaultPen is still null. With the default
            // DashStyleType of None, it only sets DashArray to the Normal pattern, which the
            // DefaultPen built below needs, and RefreshPen returns early on the null pen.
            SetDashStyle(this.DashStyleType);
            EditIndex = -1;
            this.keyPoints = new PointCollection();
            ControlPoints = new Dictionary<int, Point>();
            // IsClosed becomes true only after the dash setup above, so the None branch that
            // zeroes StrokeThickness on closed shapes did not run during construction.
            IsClosed = true;
            // Records the starting opacity. GetSaveInfo saves ShapeCurrentOpacity rather than
            // Opacity.
            ShapeCurrentOpacity = Opacity;
            // The text location object gets a callback into the virtual
            // UpdateTextEditorLocationInfo through the private wrapper, so subclass overrides are
            // the ones it reaches.
            TextLocationInfo = new TextEditorLocationInfo(UpdateTextEditorLocationInfoInner);
            IsContainArrow = false;
            IsContainText = true;
            OffsetXy = new Point(0, 0);
            IsMirror = false;
            // Created with the current Stroke and StrokeThickness (transparent and 0 at this
            // point). RefreshPen later replaces its dash style with one whose offset is 0.
            DefaultPen = new Pen(Stroke, StrokeThickness) {
                DashStyle = new System.Windows.Media.DashStyle(this.DashArray, 1)
            };
            // In this class, OnBorderChanged is reached only through this lambda, triggered by
            // Require from the property callbacks.
            BorderChangedDispatcherRequiring = new DispatcherRequiring(() => {
                OnBorderChanged();
            });
        }

        /// <summary>
        /// 当边框改变时调用此函数。通常需要重新计算点集。
        /// </summary>
        protected virtual void OnBorderChanged() {
        }

        /// <summary>
        /// 获取可编辑点的集合
        /// </summary>
        /// <returns></returns>
        public virtual PointCollection GetEditPoints() {
            // Returns the live key-point collection itself, so changes made to the result change
            // the shape's points.
            return this.keyPoints;
        }

        /// <summary>
        /// 重绘大致尺寸
        /// </summary>
        public virtual void RedrawGeometry() {
            // With no key points, the previous BaseGeometry stays in place.
            if (KeyPoints.Count < 1) {
                return;
            }

            const bool isFill = true;
            var geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open()) {
                // The last argument of BeginFigure closes the figure, so the outline runs back
                // from the last key point to the first even when IsClosed is false.
                ctx.BeginFigure(KeyPoints[0], isFill, true);
                // The segments are stroked, and their joins are smooth whenever IsSmoothJoin
                // holds, meaning LineJoin is null or Round.
                ctx.PolyLineTo(KeyPoints.Except(new[] {KeyPoints[0]}).ToArray(), true,
                    IsSmoothJoin);
            }

            BaseGeometry = geometry;
            //任何几何改变时都应触发重绘
            InvalidateVisual();
        }

        /// <summary>
        /// 绘制预览图
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public virtual void DrawPreviewGeometry(int index, Point point) {
        }

        /// <summary>
        /// 刷新KeyPoints
        /// </summary>
        public virtual void RefreshKeyPoints() {
            #region 重置点集至第一象限并重绘

            // The bounds start inverted so that the first point sets all four values. For example,
            // points (10,20) and (30,5) give a minimum of (10,5) and a maximum of (30,20).
            double xmin = double.MaxValue;
            double ymin = double.MaxValue;
            double xmax = double.MinValue;
            double ymax = double.MinValue;
            foreach (Point p in KeyPoints) {
                if (xmax < p.X) {
                    xmax = p.X;
                }

                if (xmin > p.X) {
                    xmin = p.X;
                }

                if (ymax < p.Y) {
                    ymax = p.Y;
                }

                if (ymin > p.Y) {
                    ymin = p.Y;
                }
            }

            // Subtracts the minimum from every point, moving the bounding box to the origin. In
            // the example, the points become (0,15) and (20,0).
            for (int i = 0; i < KeyPoints.Count; i++) {
                KeyPoints[i] = new Point(KeyPoints[i].X - xmin, KeyPoints[i].Y - ymin);
            }

            // Gives SetSize a width of 20 and a height of 15 in the example; SetSize may then
            // clamp these.
            SetSize(xmax - xmin, ymax - ymin);
            //箭头的点集的计算在BaseGeometry上，所以要先重置到第一象限才能求箭头的真实点集
            RefreshOwnPoints(xmin, ymin);
            // Runs after SetSize because the text box is estimated from Size.
            SetTextLocationInfo();
            // Runs after the points are shifted and the subclass points are refreshed, so control
            // points are computed from final coordinates.
            ClearAndSetControlPoints();
            // The geometry is rebuilt from the normalized points. The save caches are then cleared
            // so the next GetSaveInfo rebuilds the path and geometry from the new shape.
            RedrawGeometry();
            DropGeometryCache();

            #endregion
        }

        /// <summary>
        /// 刷新关键点
        /// </summary>
        /// <param name="offsetx"></param>
        /// <param name="offsety"></param>
        protected virtual void RefreshOwnPoints(double offsetx, double offsety) {
        }

        /// <summary>
        /// 获取图形大小范围
        /// </summary>
        /// <returns></returns>
        public virtual Rect GetRenderBounds() {
            // A new Pen with the current Stroke and StrokeThickness makes the bounds include the
            // stroke width. The dash and cap settings of DefaultPen are not applied here.
            return BaseGeometry.GetRenderBounds(new Pen(Stroke, StrokeThickness));
        }

        /// <summary>
        /// 通过图形获取的位置信息刷新图形坐标
        /// </summary>
        public virtual void RefreshPointsByGeometryBounds() {
        }

        /// <summary>
        /// 获取Size大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected virtual void SetSize(double width, double height) {
            if (KeyPoints.Count > 2) {
                var sizeWidth = width > 1 ? width : 1;
                var sizeHeight = height > 1 ? height : 1;
                Size = new Size(sizeWidth, sizeHeight);
            }
            else {
                var sizeWidth = StrokeThickness > width ? StrokeThickness : width;
                var sizeHeight = StrokeThickness > height ? StrokeThickness : height;
                Size = new Size(sizeWidth, sizeHeight);
            }
        }

        /// <summary>
        /// 估计并更新文本编辑框的位置和尺寸信息
        /// </summary>
        protected virtual void SetTextLocationInfo() {
            // Depends on Size, so SetSize must run first.
            TextLocationInfo.Update(Size);
        }

        /// <summary>
        /// A non-virtual private target for the delegate handed to TextEditorLocationInfo in the
        /// constructor. Its call to the virtual method still dispatches to subclass overrides.
        /// </summary>
        private TextEditorLocationInfoSetResult UpdateTextEditorLocationInfoInner(Size shapeSize) {
            return UpdateTextEditorLocationInfo(shapeSize);
        }

        protected virtual TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size shapeSize) {
            return DefaultUpdateTextEditorLocationInfo(shapeSize);
        }

        /// <summary>
        /// Default layout with no margins: the text width is a fixed fraction of the shape width,
        /// so a 140-wide shape gives about 120.
        /// </summary>
        internal static TextEditorLocationInfoSetResult DefaultUpdateTextEditorLocationInfo(Size shapeSize) {
            return new TextEditorLocationInfoSetResult {
                Width = 0.8571428571428571 * shapeSize.Width,
                Margin = new Thickness(),
                ContainerMargin = new Thickness()
            };
        }

        /// <summary>
        /// 获取控制点
        /// </summary>
        protected virtual void ClearAndSetControlPoints() {
        }


        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext) {
            // The pen is refreshed on every render so it picks up values that have no callback of
            // their own. DashArray is a plain property, so a change to it shows up here at the
            // next render.
            RefreshPen(DefaultPen);
            // Draws the stored BaseGeometry with Fill; only RedrawGeometry replaces that geometry.
            drawingContext.DrawGeometry(Fill, DefaultPen, BaseGeometry);
        }

        /// <summary>
        /// 获取用于绘制图形的图元
        /// </summary>
        /// <returns></returns>
        public virtual Geometry GetBaseGeometry() {
            return BaseGeometry;
        }

        /// <summary>
        /// 箭头重绘
        /// </summary>
        /// <param name="first"></param>
        /// <param name="last"></param>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        protected virtual void GetArrowPoints(Point first, Point last, ref Point pt1, ref Point pt2) {
            // The angle points from last back toward first. With first (0,0), last (10,0) and
            // StrokeThickness 2, ArrowWidth is 10, ArrowHeight is 5 and the angle is π, so sin is
            // 0 and cos is -1.
            double a = Math.Atan2(first.Y - last.Y, first.X - last.X);
            double sinA = Math.Sin(a);
            double cosA = Math.Cos(a);

            // Each barb lies ArrowWidth back along the line and ArrowHeight to one side. In the
            // example, pt1 is (0,-5) and pt2 is (0,5), 10 behind the tip and 5 on either side.
            pt1 = new Point(last.X + ArrowWidth * cosA - ArrowHeight * sinA,
                last.Y + ArrowWidth * sinA + ArrowHeight * cosA);
            pt2 = new Point(last.X + ArrowWidth * cosA + ArrowHeight * sinA,
                last.Y - ArrowHeight * cosA + ArrowWidth * sinA);
        }


        /// <summary>
        /// 颜色画笔
        /// </summary>
        protected Pen ArrowPen { get; set; }


        /// <summary>
        /// 设置虚线类型并更新值
        /// 不推荐使用，使用的时候建议使用SetDashStyle(DashStyleType dashStyle)
        /// </summary>
        /// <param name="dashStyle"></param>
        protected virtual void SetDashStyle(LineType dashStyle) {
            // Every case writes DashArray and both arrow properties, so this overrides any
            // separate StartArrow or EndArrow setting. Arrow values that change fire
            // ArrowTypeChanged, which refreshes key points. The dotted-arrow cases use the Dash
            // pattern.
            switch (dashStyle) {
                case LineType.Normal:
                    DashArray = DashCollection.Normal;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.Dash:
                    DashArray = DashCollection.Dash;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.DotDash:
                    DashArray = DashCollection.DotDash;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.LongDash:
                    DashArray = DashCollection.LongDash;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.None:
                    // On a closed shape, None sets the thickness to 0, which fires
                    // StrokeThicknessChanged and leaves DashArray unchanged. An open shape keeps
                    // its outline with the Normal pattern.
                    if (IsClosed == true) {
                        StrokeThickness = 0;
                    }
                    else {
                        DashArray = DashCollection.Normal;
                    }

                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.StartArrow:
                    DashArray = DashCollection.Normal;
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.EndArrow:
                    DashArray = DashCollection.Normal;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.Arrow;
                    break;
                case LineType.DoubleArrow:
                    DashArray = DashCollection.Normal;
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.Arrow;
                    break;
                case LineType.StartDotArrow:
                    DashArray = DashCollection.Dash;
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.None;
                    break;
                case LineType.EndDotArrow:
                    DashArray = DashCollection.Dash;
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.Arrow;
                    break;
                case LineType.DoubleDotArrow:
                    DashArray = DashCollection.Dash;
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.Arrow;
                    break;
            }

            RefreshPen(DefaultPen);
        }

        /// <summary>
        /// 设置虚线类型并更新值
        /// </summary>
        /// <param name="dashStyle"></param>
        protected virtual void SetDashStyle(DashStyleType dashStyle) {
            // Unlike the LineType overload, this one never touches the arrows. Dash and Dot share
            // one pattern.
            switch (dashStyle) {
                case DashStyleType.None:
                    if (IsClosed == true) {
                        StrokeThickness = 0;
                    }
                    else {
                        DashArray = DashCollection.Normal;
                    }

                    break;
                case DashStyleType.Solid:
                    DashArray = DashCollection.Normal;
                    break;
                case DashStyleType.Dash:
                case DashStyleType.Dot:
                    DashArray = DashCollection.Dash;
                    break;
                case DashStyleType.DashDot:
                    // Reads the arrow values current at call time. A later change to either arrow
                    // does not run this method again, because ArrowTypeChanged does not call
                    // SetDashStyle.
                    if (this.StartArrow == ArrowType.Arrow || this.EndArrow == ArrowType.Arrow) {
                        DashArray = DashCollection.Dash;
                    }
                    else {
                        DashArray = DashCollection.DotDash;
                    }

                    break;
                case DashStyleType.LargeDash:
                    DashArray = DashCollection.LongDash;
                    break;
            }

            RefreshPen(DefaultPen);
        }


        protected virtual void SetArrow(bool isStartArrow, bool isEndArrow) {
            // Only maps to Arrow or None. Each assignment fires ArrowTypeChanged when the value
            // actually changes.
            StartArrow = isStartArrow ? ArrowType.Arrow : ArrowType.None;
            EndArrow = isEndArrow ? ArrowType.Arrow : ArrowType.None;
        }

        /// <summary>
        /// 刷新画笔
        /// </summary>
        /// <param name="pen"></param>
        protected void RefreshPen(Pen pen) {
            // A null pen is ignored, which is the case during construction before DefaultPen
            // exists.
            if (pen == null) {
                return;
            }

            pen.Brush = Stroke;
            pen.Thickness = StrokeThickness;
            //DashStyle 在渲染过程中并不影响其他属性指定的动态虚线
            pen.DashStyle = new DashStyle(this.DashArray, 0);
            // Flat dash caps end each dash exactly at its pattern length. The line ends use the
            // separate start and end caps below.
            pen.DashCap = PenLineCap.Flat;
            // Both ends share one cap, chosen by GetPenLineCap from LineJoin, IsClosed and
            // LineCap.
            PenLineCap penLineCap = GetPenLineCap();
            pen.StartLineCap = penLineCap;
            pen.EndLineCap = penLineCap;
            // When LineJoin is unset, the body uses round joins, while arrows use Miter in
            // RefreshArrowPen.
            pen.LineJoin = this.LineJoin ?? PenLineJoin.Round;
        }

        /// <summary>
        /// 刷新箭头画笔
        /// </summary>
        /// <param name="pen"></param>
        protected void RefreshArrowPen(Pen pen) {
            if (pen == null) {
                return;
            }

            pen.Brush = Stroke;
            pen.Thickness = StrokeThickness;
            // Only an explicit false gives solid arrows. Null and true both dash the arrows with
            // the current DashArray.
            if (IsArrowDash == false) {
                pen.DashStyle = DashStyles.Solid;
            }
            else {
                pen.DashStyle = new DashStyle {
                    Dashes = DashArray
                };
            }

            PenLineCap penLineCap = GetPenLineCap();
            pen.StartLineCap = penLineCap;
            pen.EndLineCap = penLineCap;
            // Miter is the fallback here so that arrow tips keep sharp corners when LineJoin is
            // unset.
            pen.LineJoin = this.LineJoin ?? PenLineJoin.Miter;
        }

        /// <summary>
        /// 设置镜像
        /// </summary>
        public virtual void SetSymmetry() {
        }

        /// <summary>
        /// Mirrors horizontally across the current Size: with a width of 100, (30,10) becomes
        /// (70,10). RefreshKeyPoints then normalizes again, because Size may be clamped larger than
        /// the real bounds and the mirrored points could then sit away from the origin.
        /// </summary>
        protected void SetKeypointsSymmetry() {
            for (int i = 0; i < KeyPoints.Count; i++) {
                KeyPoints[i] = new Point(Size.Width - KeyPoints[i].X, KeyPoints[i].Y);
            }

            if (KeyPoints.Count > 0) {
                RefreshKeyPoints();
            }
        }

        #endregion

        #region BaseProperty

        /// <summary>
        /// 箭头的长度
        /// </summary>
        protected double ArrowWidth => (StrokeThickness > 2 ? StrokeThickness : 2) * 5;

        /// <summary>
        /// 箭头的高度
        /// </summary>
        protected double ArrowHeight => (StrokeThickness > 2 ? StrokeThickness : 2) * 5 / 2;

        /// <summary>
        /// The shorter side of Size, for example 30 for an 80×30 shape.
        /// </summary>
        protected double MinValue => Size.Width > Size.Height ? Size.Height : Size.Width;

        /// <summary>
        /// Body pen, built in the constructor, updated by RefreshPen and used by OnRender.
        /// </summary>
        protected Pen DefaultPen { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// 填充颜色，默认为透明的
        /// </summary>
        public Brush Fill {
            get { return GetValue(FillProperty) as Brush; }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Routes to a virtual hook so subclasses can react. The base hook only repaints.
        /// </summary>
        private static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as ShapeBase)?.OnFillChanged();
        }

        protected virtual void OnFillChanged() {
            InvalidateVisual();
        }

        /// <summary>
        /// 前景色
        /// </summary>
        public Brush Stroke {
            get { return GetValue(StrokeProperty) as Brush; }
            // ShapeStrokeChanged is raised from this CLR setter, so a value applied through
            // SetValue or a binding reaches StrokeChanged but does not raise the event.
            set {
                SetValue(StrokeProperty, value);
                OnShapeStrokeChanged();
            }
        }

        private static void StrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as ShapeBase)?.OnStrokeChanged();
        }

        protected virtual void OnStrokeChanged() {
            InvalidateVisual();
        }

        /// <summary>
        /// 线段粗细值
        /// </summary>
        public double StrokeThickness {
            get { return (double) GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        private static void StrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is not ShapeBase shapeBase) {
                return;
            }

            // Key points are refreshed for open shapes with at least two points and an arrow,
            // because ArrowWidth and ArrowHeight grow with StrokeThickness. Subclasses can also
            // force a refresh with RefreshWhenThicknessChange.
            if ((!shapeBase.IsClosed && shapeBase.KeyPoints.Count > 1 &&
                 (shapeBase.StartArrow != ArrowType.None || shapeBase.EndArrow != ArrowType.None)) ||
                shapeBase.RefreshWhenThicknessChange) {
                shapeBase.RefreshKeyPoints();
            }

            shapeBase.InvalidateVisual();
        }

        /// <summary>
        /// 改变线宽时，是否需要刷新(增加箭头大小的2018-06-25)
        /// </summary>
        public bool RefreshWhenThicknessChange { get; set; }

        private static void DashStyleTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is not ShapeBase shapeBase) {
                return;
            }

            // WPF only calls this when the value changes. The new style rewrites DashArray, then
            // the shape repaints and a border change is requested.
            shapeBase.SetDashStyle((DashStyleType) e.NewValue);
            shapeBase.InvalidateVisual();
            shapeBase.BorderChangedDispatcherRequiring.Require();
        }

        /// <summary>
        /// 虚线的类型
        /// </summary>
        public DashStyleType DashStyleType {
            get { return (DashStyleType) GetValue(DashStyleTypeProperty); }
            set { SetValue(DashStyleTypeProperty, value); }
        }

        [Obsolete(
            "这是为兼容Android而采用将箭头和线条混合放在一起设置的枚举，请使用更表义的 DashStyleType 、StartArrow、EndArrow 属性代替")]
        public LineType DashStyle {
            get { return (LineType) GetValue(PropertyTypeProperty); }
            set { SetValue(PropertyTypeProperty, value); }
        }

        /// <summary>
        /// 刷新画笔
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void DashStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is not ShapeBase shapeBase) {
                return;
            }

            // Same flow for the obsolete combined value, which can also change StartArrow and
            // EndArrow through SetDashStyle(LineType).
            shapeBase.SetDashStyle((LineType) e.NewValue);
            shapeBase.InvalidateVisual();
            shapeBase.BorderChangedDispatcherRequiring.Require();
        }

        /// <summary>
        /// 虚线
        /// </summary>
        public DoubleCollection DashArray { get; set; }

        /// <summary>
        /// 起始箭头类型
        /// </summary>
        public ArrowType StartArrow {
            get { return (ArrowType) GetValue(StartArrowProperty); }
            set { SetValue(StartArrowProperty, value); }
        }

        /// <summary>
        /// 结束箭头类型
        /// </summary>
        public ArrowType EndArrow {
            get { return (ArrowType) GetValue(EndArrowProperty); }
            set { SetValue(EndArrowProperty, value); }
        }

        private static void ArrowTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is not ShapeBase element) {
                return;
            }

            //ICustomShape 刷新的时候可能需要改变形状的点数
            if (element is not ICustomShape && element.KeyPoints.Count < 1) {
                return;
            }

            element.RefreshKeyPoints();
            element.InvalidateVisual();
            element.BorderChangedDispatcherRequiring.Require();
        }

        /// <summary>
        /// Applies the new cap to DefaultPen right away. OnRender would also apply it on the next
        /// render.
        /// </summary>
        private static void OnPenLineCapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is ShapeBase element) {
                element.RefreshPen(element.DefaultPen);
                element.InvalidateVisual();
            }
        }

        /// <summary>
        /// 画笔的线段端点样式
        /// </summary>
        public PenLineCap? LineCap {
            get { return (PenLineCap?) GetValue(LineCapProperty); }
            set { SetValue(LineCapProperty, value); }
        }

        /// <summary>
        /// Smooth joins force round caps. Otherwise a closed shape turns Flat into Square: with
        /// LineJoin Miter, IsClosed true and LineCap Flat, the result is Square. A null LineCap
        /// gives default(PenLineCap), which is Flat.
        /// </summary>
        protected virtual PenLineCap GetPenLineCap() {
            if (IsSmoothJoin) {
                return PenLineCap.Round;
            }

            return IsClosed && LineCap == PenLineCap.Flat ? PenLineCap.Square : LineCap ?? default;
        }

        /// <summary>
        /// A null LineJoin counts as smooth, matching the Round fallback in RefreshPen.
        /// </summary>
        protected bool IsSmoothJoin => !LineJoin.HasValue || LineJoin.Value == PenLineJoin.Round;

        private static void OnPenLineJoinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is ShapeBase element) {
                element.RefreshPen(element.DefaultPen);
                element.InvalidateVisual();
            }
        }

        /// <summary>
        /// 画笔的线段连接点样式
        /// </summary>
        public PenLineJoin? LineJoin {
            get { return (PenLineJoin?) GetValue(LineJoinProperty); }
            set { SetValue(LineJoinProperty, value); }
        }


        #endregion //Properties



        #region 保存相关

        /// <summary>
        /// 获取保存图形信息
        /// </summary>
        public virtual ShapeSaveInfo GetSaveInfo() {
            // Rebuilds the value when it is null or when caching is turned off for this shape
            // type, and stores the result either way.
            string getShapePathWithCache() => this.path is null || !IsGeometryCacheSupported
                ? this.path = GetShapePath()
                : this.path;

            Sytazo.Storage.Standard.Geometry getGeometrySaveInfoWithCache() => this.geometry is null || !IsGeometryCacheSupported
                ? this.geometry = GetGeometrySaveInfo()
                : this.geometry;

            // Fill and Stroke go through explicit conversions to storage brushes, and the line
            // type is recombined from the dash type and both arrows. DashStyle is saved only when
            // DashArray has entries; otherwise it is null.
            ShapeSaveInfo shapeSaveInfo = new ShapeSaveInfo {
                Background = (Sytazo.Storage.Standard.Brush) Fill,
                Foreground = (Sytazo.Storage.Standard.Brush) Stroke,
                Thickness = StrokeThickness,
                ShapeOpacity = ShapeCurrentOpacity,
                Path = getShapePathWithCache(),
                LineType = DashStyleTypeToLineTypeHelper.GetLineType(DashStyleType, StartArrow, EndArrow),
                ShapePaths = GetShapePathSaveInfos(),
                Geometry = getGeometrySaveInfoWithCache(),
                TextWidth = TextLocationInfo.Width,
                TextMargin = (Sytazo.Storage.Standard.Thickness) TextLocationInfo.Margin,
                TextContainerMargin = (Sytazo.Storage.Standard.Thickness) TextLocationInfo.ContainerMargin,
                PenSetting = new PenSettingSaveInfo {
                    LineJoin = LineJoin,
                    LineCap = LineCap,
                    DashStyle = DashArray.Count > 0
                        ? new Sytazo.Storage.Standard.DashStyle {Dashes = new List<double>(DashArray)}
                        : null,
                    IsArrowDash = IsArrowDash
                },
                IsTextLocationCustomize = TextLocationInfo.IsTextLocationCustomize
            };
            shapeSaveInfo.ControlPoints = GetControlPoints();
            // Mirroring is saved as a MirrorSaveInfo effect. SetSaveInfo looks for that entry to
            // call SetSymmetry.
            if (IsMirror) {
                if (shapeSaveInfo.Effects == null) {
                    shapeSaveInfo.Effects = new List<EffectSaveInfo>();
                }

                shapeSaveInfo.Effects.Add(new MirrorSaveInfo());
            }

            // Null when the shape has no arrows, which SetSaveInfo reads as clearing both arrows.
            shapeSaveInfo.LineInfo = GetLineSaveInfo();
            return shapeSaveInfo;
        }

        /// <summary>
        /// 获取序列化的形状路径集合
        /// </summary>
        /// <returns></returns>
        protected virtual IList<ShapePathSaveInfo> GetShapePathSaveInfos() => null;

        /// <summary>
        /// The order matters. Setters with callbacks run first and may refresh points or rewrite
        /// DashArray, and the save caches are restored only at the end.
        /// </summary>
        public void SetSaveInfo(ShapeSaveInfo saveInfo) {
            if (saveInfo == null) {
                return;
            }

            // Image brushes whose conversion yields null are rebuilt from their source inside
            // ConvertStorageBrush, which can throw ArgumentException.
            Fill = ConvertStorageBrush(saveInfo.Background);
            Stroke = ConvertStorageBrush(saveInfo.Foreground);
            // Thickness outside 0–100 falls back to 0; for example, 150 becomes 0.
            StrokeThickness = saveInfo.Thickness >= 0 && saveInfo.Thickness <= 100 ? saveInfo.Thickness : 0;
            // The DashStyleType callback rewrites DashArray, so any saved custom dashes must be
            // applied after this line.
            DashStyleType = GetDashStyleTypeByLineType(saveInfo.LineType);

            if (saveInfo.PenSetting != null) {
                if (saveInfo.PenSetting.DashStyle != null) {
                    // Replaces the preset pattern with the saved dashes.
                    DashArray = new DoubleCollection(saveInfo.PenSetting?.DashStyle.Dashes);
                }

                IsArrowDash = saveInfo.PenSetting.IsArrowDash;
            }

            // Null PenSetting leaves LineCap and LineJoin null, which means automatic selection.
            LineCap = saveInfo.PenSetting?.LineCap;
            LineJoin = saveInfo.PenSetting?.LineJoin;
            // Opacity outside 0–1 falls back to 1; for example, 1.5 becomes 1.
            ShapeOpacity = saveInfo.ShapeOpacity >= 0 && saveInfo.ShapeOpacity <= 1 ? saveInfo.ShapeOpacity : 1;
            ShapeCurrentOpacity = ShapeOpacity;
            // Only a customized text box is rebuilt from saved values; otherwise the instance
            // created in the constructor stays.
            if (saveInfo.IsTextLocationCustomize) {
                this.TextLocationInfo = new TextEditorLocationInfo(new Size(saveInfo.Width, saveInfo.Height),
                    saveInfo.TextWidth, (Thickness) saveInfo.TextMargin, (Thickness) saveInfo.TextContainerMargin);
            }

            if (saveInfo.LineInfo != null) {
                // Any arrow type other than None is restored as ArrowType.Arrow.
                if (saveInfo.LineInfo.HeadEnd != null && saveInfo.LineInfo.HeadEnd.Type != ArrowType.None) {
                    StartArrow = ArrowType.Arrow;
                }
                else {
                    StartArrow = ArrowType.None;
                }

                if (saveInfo.LineInfo.TailEnd != null && saveInfo.LineInfo.TailEnd.Type != ArrowType.None) {
                    EndArrow = ArrowType.Arrow;
                }
                else {
                    EndArrow = ArrowType.None;
                }
            }
            else {
                // No line info means no arrows, which matches GetLineSaveInfo returning null in
                // that case.
                StartArrow = ArrowType.None;
                EndArrow = ArrowType.None;
            }

            if (saveInfo.Effects != null && saveInfo.Effects.OfType<MirrorSaveInfo>().Any()) {
                // SetSymmetry is a hook; the base does nothing, and subclasses can mirror their
                // points there.
                SetSymmetry();
            }

            // Subclasses restore their geometry here, before control points are applied.
            SetGeometrySaveInfo(saveInfo);
            //恢复保存的关键点
            SetControlPoints(saveInfo.ControlPoints);

            // Assigned last because the setters above can trigger RefreshKeyPoints, which clears
            // both caches through DropGeometryCache.
            this.path = saveInfo.Path;
            this.geometry = saveInfo.Geometry;
        }

        private DashStyleType GetDashStyleTypeByLineType(LineType lineType) {
            // Dotted-arrow values map to DashDot, plain arrow values map to Solid, and any
            // unlisted value also maps to Solid.
            switch (lineType) {
                case LineType.None:
                    return DashStyleType.None;
                case LineType.Normal:
                case LineType.StartArrow:
                case LineType.EndArrow:
                case LineType.DoubleArrow:
                    return DashStyleType.Solid;
                case LineType.Dash:
                    return DashStyleType.Dash;
                case LineType.DotDash:
                case LineType.StartDotArrow:
                case LineType.EndDotArrow:
                case LineType.DoubleDotArrow:
                    return DashStyleType.DashDot;
                case LineType.LongDash:
                    return DashStyleType.LargeDash;
                default:
                    return DashStyleType.Solid;
            }
        }


        /// <summary>
        /// 当前图形类型是否是否支持几何图形缓存
        /// </summary>
        protected bool IsGeometryCacheSupported { get; set; }

        /// <summary>
        /// 清除缓存的保存时的 Path 和 Geometry
        /// </summary>
        protected void DropGeometryCache() {
            // Called at the end of every RefreshKeyPoints, so the next save recomputes both
            // values.
            this.path = null;
            this.geometry = null;
        }

        /// <summary>
        /// 编辑点改变后几何图形也应该根据编辑点变化
        /// </summary>
        public virtual Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo() {
            // Default save geometry: a preset named by the ShapeType enum text.
            return new Sytazo.Storage.Standard.PresetGeometry {
                GeometryType = ShapeType.ToString()
            };
        }

        /// <summary>
        /// 获得保存的图像编码数据
        /// </summary>
        public virtual string GetShapePath() {
            // Invariant culture keeps the path text independent of the machine's locale, for
            // example always using "." as the decimal separator.
            return BaseGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 获取线条
        /// </summary>
        protected virtual LineSaveInfo GetLineSaveInfo() {
            // Returns no record at all when neither end has an arrow.
            if (StartArrow == ArrowType.None && EndArrow == ArrowType.None) {
                return null;
            }

            LineSaveInfo lineSaveInfo = new LineSaveInfo();
            if (StartArrow != ArrowType.None) {
                lineSaveInfo.HeadEnd = new ArrowSaveInfo {
                    Type = StartArrow
                };
            }

            if (EndArrow != ArrowType.None) {
                lineSaveInfo.TailEnd = new ArrowSaveInfo {
                    Type = EndArrow
                };
            }

            return lineSaveInfo;
        }

        /// <summary>
        /// 只在 Render 线程真正执行绘制，否则会报错说当前对象在另一线程中。
        /// </summary>
        /// <param name="customShadowContext"></param>
        /// <returns></returns>
        [CanBeNull]
        public virtual DrawingVisual GetShadowDrawingVisual(CustomShadowContext customShadowContext) => null;

        /// <summary>
        /// 获取控制点
        /// </summary>
        /// <returns></returns>
        public virtual List<int> GetControlPoints() => new List<int>();

        #endregion

        /// <summary>
        /// 通过此方法把保存的几何图形属性设置到创建的图形上
        /// </summary>
        /// <param name="saveInfo"></param>
        public virtual void SetGeometrySaveInfo(ShapeSaveInfo saveInfo) {
        }

        /// <summary>
        /// 设置控制点
        /// </summary>
        /// <param name="points"></param>
        public virtual void SetControlPoints(IList<int> points) {
        }

        protected void OnShapeStrokeChanged() {
            // Raised from the Stroke CLR setter.
            ShapeStrokeChanged?.Invoke(this, EventArgs.Empty);
        }

        private Brush ConvertStorageBrush(Sytazo.Storage.Standard.Brush saveInfoBackground) {
            // A non-null converted brush is returned as is.
            Brush brush = (Brush) saveInfoBackground;
            if (brush != null) {
                return brush;
            }

            // If conversion gives null for an image brush, the source is resolved through
            // Picture.HandleInvalidSource. A null result there throws ArgumentException.
            if (saveInfoBackground is Sytazo.Storage.Standard.ImageBrush standardImageBrush) {
                var imageUrl = Picture.HandleInvalidSource(standardImageBrush.Source.Value);
                if (imageUrl != null) {
                    return new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(imageUrl));
                }

                throw new ArgumentException("传入无法解析而且URL为空的ImageBrush");
            }

            // In every other case the null conversion result is returned.
            return brush;
        }
    }
}
