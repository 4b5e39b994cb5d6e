/*
 * Base for polygon shapes rendered as a FrameworkElement. Assigning KeyPoints runs
 * RefreshKeyPoints, which shifts the points so their box starts at the origin, sets Size, calls
 * the subclass hooks for text and control points, and rebuilds BaseGeometry. OnRender then draws
 * BaseGeometry with Fill and a Stroke pen. The DashStyle line type picks the dashes and both arrow
 * ends, and some thickness or arrow changes re-run the refresh. GetSaveInfo and SetSaveInfo
 * convert state to and from ShapeSaveInfo, handing geometry adjusts and control points to virtual
 * methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage.Standard;
using Brush = System.Windows.Media.Brush;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Shapes
{
    public abstract class ShapeBase : FrameworkElement
    {
        /// <summary>
        /// 形状线条样式
        /// </summary>
        public DoubleCollection DashArray;

        /// <summary>
        /// 初始化基本形状的值
        /// </summary>
        protected ShapeBase()
        {
            // This runs before IsClosed is assigned, so with the default LineType.None the
            // IsClosed test in SetDashStyle still sees false and sets the Normal dash array
            // instead of zeroing the stroke.
            SetDashStyle(DashStyle);

            EditIndex = -1;

            _keyPoints = new PointCollection();
            ControlPoints = new Dictionary<int, Point>();

            IsClosed = true;

            TextLocationInfo = new TextEditorLocationInfo();
            IsContainArrow = false;
            IsContainText = true;

            OffsetXy = new Point();

            IsMirror = false;
        }

        /// <summary>
        /// 形状的几何结构
        /// </summary>
        protected Geometry BaseGeometry { get; set; }

        /// <summary>
        /// Holds the box of the normalized key points, set through SetSize on each refresh;
        /// subclasses scale their adjust ratios and text by it.
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// 此形状的编辑的关键点中的Index
        /// </summary>
        public int EditIndex { get; set; }

        #region Properties

        /// <summary>
        /// 形状类型
        /// </summary>
        public ShapeType ShapeType { get; set; }

        /// <summary>
        /// 文本定位信息集合，可以是多个
        /// </summary>
        public TextEditorLocationInfo TextLocationInfo { get; set; }

        #region 图形框绘制的坐标点集合

        /// <summary>
        /// 用来画轮廓的关键点
        /// <para>不能为null，至少两个，最多随便。</para>
        /// </summary>
        [NotNull]
        public PointCollection KeyPoints
        {
            get => _keyPoints;

            // Only replacing the whole collection runs this setter. Writing items through the
            // indexer, as the drag and restore methods of subclasses do, recomputes neither Size
            // nor control points.
            set
            {
                _keyPoints = value;

                // An empty collection is stored as is, leaving Size, control points and
                // BaseGeometry from the previous points.
                if (value.Count > 0)
                {
                    RefreshKeyPoints();
                }
            }
        }

        /// <summary>
        /// 填充色
        /// </summary>
        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);

            set => SetValue(FillProperty, value);
        }

        /// <summary>
        /// 边框颜色
        /// </summary>
        public Brush Stroke
        {
            get => (Brush)GetValue(StrokeProperty);

            set
            {
                SetValue(StrokeProperty, value);
                // The event fires only when Stroke is assigned through this property; a direct
                // SetValue or binding on StrokeProperty just repaints.
                OnShapeStrokeChanged();
            }
        }

        /// <summary>
        /// 边框粗细
        /// </summary>
        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);

            set => SetValue(StrokeThicknessProperty, value);
        }

        /// <summary>
        /// 形状不透明度
        /// </summary>
        public virtual double ShapeOpacity
        {
            get => Opacity;

            set => Opacity = value;
        }

        /// <summary>
        /// 边框线条类型
        /// </summary>
        public LineType DashStyle
        {
            // Each change of this value runs SetDashStyle, which also resets both arrow ends and
            // may change StrokeThickness.
            get => (LineType)GetValue(PropertyTypeProperty);

            set => SetValue(PropertyTypeProperty, value);
        }

        /// <summary>
        /// 起始箭头类型
        /// </summary>
        public ArrowType StartArrow
        {
            get => (ArrowType)GetValue(StartArrowProperty);

            set => SetValue(StartArrowProperty, value);
        }

        /// <summary>
        /// 结尾箭头类型
        /// </summary>
        public ArrowType EndArrow
        {
            get => (ArrowType)GetValue(EndArrowProperty);

            set => SetValue(EndArrowProperty, value);
        }

        /// <summary>
        /// 控制点字典
        /// </summary>
        public Dictionary<int, Point> ControlPoints { get; set; }

        /// <summary>
        /// 是否是个闭合图形
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// 是否含有箭头
        /// </summary>
        public bool IsContainArrow { get; set; }

        /// <summary>
        /// 是否含有文本
        /// </summary>
        public bool IsContainText { get; set; }

        /// <summary>
        /// 偏移量
        /// </summary>
        public Point OffsetXy { get; set; }

        /// <summary>
        /// 是否镜像
        /// </summary>
        public bool IsMirror { get; set; }

        /// <summary>
        /// 边框粗细改变时是否刷新 <see cref="KeyPoints"/>.
        /// </summary>
        public bool RefreshWhenThicknessChange { get; set; }

        #endregion

        #endregion Properties

        #region Functions

        public virtual PointCollection GetEditPoints()
        {
            return _keyPoints;
        }

        public virtual void RedrawGeometry()
        {
            // Without points nothing is built, and BaseGeometry keeps its previous value (null if
            // the shape never had points).
            if (KeyPoints.Count < 1)
            {
                return;
            }

            var geometry = new StreamGeometry();

            using (var context = geometry.Open())
            {
                // The figure is always started filled and closed and IsClosed is not consulted, so
                // the last point always joins back to the first.
                context.BeginFigure(KeyPoints[0], true, true);
                context.PolyLineTo(KeyPoints, true, true);
                context.Close();
            }

            BaseGeometry = geometry;

            InvalidateVisual();
        }

        public virtual void DrawPreviewGeometry(int index, Point point) { }

        /// <summary>
        /// 调整<see cref="KeyPoints"/>到新的坐标系.重设Size.重设TextLocationInfo.清除并重设控制的点.
        /// </summary>
        public virtual void RefreshKeyPoints()
        {
            // These are seeded with extreme values so the first point sets all four edges. The
            // setter and ArrowTypeChanged check Count before calling.
            var left = double.MaxValue;
            var top = double.MaxValue;
            var right = double.MinValue;
            var bottom = double.MinValue;

            foreach (var p in _keyPoints)
            {
                if (right < p.X) right = p.X;
                if (left > p.X) left = p.X;
                if (bottom < p.Y) bottom = p.Y;
                if (top > p.Y) top = p.Y;
            }

            // Every point is shifted so the minimum x and y become 0. For example
            // (10,20),(60,20),(60,70) become (0,0),(50,0),(50,50), with a 50 by 50 Size.
            for (var i = 0; i < _keyPoints.Count; i++)
            {
                _keyPoints[i] = new Point(_keyPoints[i].X - left, _keyPoints[i].Y - top);
            }

            SetSize(right - left, bottom - top);

            // The removed offset, (10,20) in the example above, is passed so an override can move
            // points it keeps apart from KeyPoints by the same amount.
            ReFreshOwnPoints(left, top);
            // Text and control points come after SetSize because the overrides read Size and the
            // shifted points; the geometry is rebuilt last.
            SetTextLocationInfo();
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        protected virtual void ReFreshOwnPoints(double offsetx, double offsety) { }

        public virtual Rect GetRenderBounds()
        {
            // The result includes the area covered by a pen of the current Stroke and
            // StrokeThickness, so it exceeds the bare outline whenever the thickness is above
            // zero.
            return BaseGeometry.GetRenderBounds(new Pen(Stroke, StrokeThickness));
        }

        /// <summary>
        /// 设置形状的大小，小于1的时候设置为1
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected virtual void SetSize(double width, double height)
        {
            // More than two points keep each side at least 1, e.g. a width of 0.4 becomes 1.
            if (KeyPoints.Count > 2)
            {
                Size = new Size(width > 1 ? width : 1, height > 1 ? height : 1);
            }
            else
            {
                // Two points or fewer keep each side at least StrokeThickness, e.g. points
                // (0,0),(100,0) with thickness 3 give a 100 by 3 Size.
                Size = new Size(StrokeThickness > width ? StrokeThickness : width,
                                StrokeThickness > height ? StrokeThickness : height);
            }
        }

        /// <summary>
        /// 设置文本定位信息
        /// </summary>
        protected virtual void SetTextLocationInfo()
        {
            // The default text width is a fixed share of the shape width, e.g. a width of 140
            // gives 120; subclasses override it.
            TextLocationInfo.Width = Size.Width * 0.8571428571428571;
        }

        protected virtual void ClearAndSetControlPoints() { }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A new pen is built on every render from Stroke, StrokeThickness and DashArray, with
            // the dash pattern offset by 1.
            var pen = new Pen(Stroke, StrokeThickness) { DashStyle = new DashStyle(DashArray, 1) };

            //写一个Geometry+填充色+边框颜色+边框粗细
            drawingContext.DrawGeometry(Fill, pen, BaseGeometry);
        }

        public virtual Geometry GetBaseGeometry()
        {
            return BaseGeometry;
        }

        protected virtual void GetArrowPoints(Point first, Point last, ref Point pt1, ref Point pt2)
        {
            // theta points from last back toward first, so the barbs lie behind the tip at last.
            var theta = System.Math.Atan2(first.Y - last.Y, first.X - last.X);

            var sint = System.Math.Sin(theta);
            var cost = System.Math.Cos(theta);

            // pt1 and pt2 are last plus (ArrowWidth, ±ArrowHeight) rotated by theta. For example,
            // first (0,0), last (100,0) and thickness 2 give theta = π and barbs (90,-5) and
            // (90,5).
            pt1 = new Point(last.X + (ArrowWidth * cost - ArrowHeight * sint), last.Y + (ArrowWidth * sint + ArrowHeight * cost));
            pt2 = new Point(last.X + (ArrowWidth * cost + ArrowHeight * sint), last.Y - (ArrowHeight * cost - ArrowWidth * sint));
        }

        private void SetDashStyle(LineType dashStyle)
        {
            // Setting the arrows here fires ArrowTypeChanged when they differ, which re-runs
            // RefreshKeyPoints. A value matched by no case leaves dashes and arrows unchanged.
            switch (dashStyle)
            {
                case LineType.Normal:
                    DashArray = DashCollection.Normal;

                    //箭头
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;

                    break;

                case LineType.Dash:
                    DashArray = DashCollection.Dash;

                    //箭头
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;

                    break;

                case LineType.DotDash:
                    DashArray = DashCollection.DotDash;

                    //箭头
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;

                    break;

                case LineType.LongDash:
                    DashArray = DashCollection.LongDash;

                    //箭头
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;

                    break;

                case LineType.None:
                    // A closed shape with no line loses its outline through a zero thickness,
                    // while an open one keeps a solid pattern.
                    if (IsClosed)
                    {
                        StrokeThickness = 0;
                    }
                    else
                    {
                        DashArray = DashCollection.Normal;
                    }

                    //箭头
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.None;

                    break;

                case LineType.StartArrow:
                    DashArray = DashCollection.Normal;

                    //箭头
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.None;
                    break;

                case LineType.EndArrow:
                    DashArray = DashCollection.Normal;

                    //箭头
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.Arrow;

                    break;

                case LineType.DoubleArrow:
                    DashArray = DashCollection.Normal;

                    //箭头
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.Arrow;

                    break;

                case LineType.EndDotArrow:
                    DashArray = DashCollection.Dash;

                    //箭头
                    StartArrow = ArrowType.None;
                    EndArrow = ArrowType.Arrow;

                    break;

                case LineType.StartDotArrow:
                    DashArray = DashCollection.Dash;

                    //箭头
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.None;

                    break;

                case LineType.DoubleDotArrow:
                    DashArray = DashCollection.Dash;

                    //箭头
                    StartArrow = ArrowType.Arrow;
                    EndArrow = ArrowType.Arrow;

                    break;
            }

            // Any style other than None lifts a thickness of 0.1 or less to 1, restoring an
            // outline that the None branch had zeroed.
            if (dashStyle != LineType.None && StrokeThickness <= 0.1)
            {
                StrokeThickness = 1;
            }
        }

        #region 镜像

        /// <summary>
        /// 设置镜像
        /// </summary>
        public virtual void SetSymmetry() { }

        protected void SetKeypointsSymmetry()
        {
            for (var i = 0; i < KeyPoints.Count; i++)
            {
                // Each point is reflected across the box's vertical center, e.g. x 50 becomes 150
                // for width 200. Nothing is redrawn and control points are not reset.
                KeyPoints[i] = new Point(Size.Width - KeyPoints[i].X, KeyPoints[i].Y);
            }
        }

        #endregion

        #region 保存方法

        /// <summary>
        /// 获取保存信息
        /// </summary>
        public ShapeSaveInfo GetSaveInfo()
        {
            var saveInfo = new ShapeSaveInfo
            {
                Background = (Sytazo.Storage.Standard.Brush)Fill,
                Foreground = (Sytazo.Storage.Standard.Brush)Stroke,
                Thickness = StrokeThickness,
                LineType = DashStyle,
                ShapeOpacity = ShapeOpacity,
                Geometry = GetGeometrySaveInfo()
            };

            saveInfo.ControlPoints = GetControlPoints();

            // Mirroring is stored as a MirrorSaveInfo effect, and Effects is created first if
            // absent.
            if (IsMirror)
            {
                if (saveInfo.Effects == null)
                {
                    saveInfo.Effects = new List<EffectSaveInfo>();
                }

                saveInfo.Effects.Add(new MirrorSaveInfo());
            }

            // 修改或添加线条箭头信息
            if (StartArrow != ArrowType.None || EndArrow != ArrowType.None)
            {
                // LineInfo is written only when at least one arrow is set: the start arrow goes to
                // HeadEnd and the end arrow to TailEnd.
                saveInfo.LineInfo = new LineSaveInfo();

                if (StartArrow != ArrowType.None)
                {
                    saveInfo.LineInfo.HeadEnd = new ArrowSaveInfo { Type = StartArrow };
                }

                if (EndArrow != ArrowType.None)
                {
                    saveInfo.LineInfo.TailEnd = new ArrowSaveInfo { Type = EndArrow };
                }
            }

            return saveInfo;
        }

        /// <summary>
        /// 设置保存信息
        /// </summary>
        public void SetSaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo == null)
            {
                return;
            }

            // A missing brush falls back to the ShapeDefaultInfo default, cast through the storage
            // Brush type so both sides of ?? match.
            Fill = (Brush)(saveInfo.Background ?? (Sytazo.Storage.Standard.Brush)(Brush)ShapeDefaultInfo.DefaultFill);

            Stroke = (Brush)(saveInfo.Foreground ?? (Sytazo.Storage.Standard.Brush)(Brush)ShapeDefaultInfo.DefaultStroke);

            // A thickness outside 0 to 100 becomes 0, e.g. 150 or -2 both give 0.
            StrokeThickness = saveInfo.Thickness >= 0 && saveInfo.Thickness <= 100 ? saveInfo.Thickness : 0;

            // When the value changes, SetDashStyle resets both arrows and may lift a thickness of
            // 0.1 or less to 1; it therefore runs before the saved arrows are applied.
            DashStyle = saveInfo.LineType;

            // An opacity outside 0 to 1 falls back to fully opaque 1.
            ShapeOpacity = saveInfo.ShapeOpacity >= 0 && saveInfo.ShapeOpacity <= 1 ? saveInfo.ShapeOpacity : 1.0;

            // SetSymmetry toggles IsMirror, so the saved mirror flips the shape relative to its
            // current state.
            if (saveInfo.Effects != null && saveInfo.Effects.OfType<MirrorSaveInfo>().Any())
            {
                SetSymmetry();
            }

            if (saveInfo.LineInfo != null)
            {
                // Arrow ends saved as None are skipped, keeping what the line type just set.
                if (saveInfo.LineInfo.HeadEnd != null && saveInfo.LineInfo.HeadEnd.Type != ArrowType.None)
                {
                    StartArrow = saveInfo.LineInfo.HeadEnd.Type;
                }

                if (saveInfo.LineInfo.TailEnd != null && saveInfo.LineInfo.TailEnd.Type != ArrowType.None)
                {
                    EndArrow = saveInfo.LineInfo.TailEnd.Type;
                }
            }

            // Adjusts and control points are restored last, after mirroring and styling. The
            // overrides shown read Size, which the shape already holds from its constructor's
            // points.
            SetGeometrySaveInfo(saveInfo);
            SetControlPoints(saveInfo.ControlPoints);
        }

        public virtual Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            return new PresetGeometry {GeometryType = ShapeType.ToString()};
        }

        public virtual List<int> GetControlPoints()
        {
            return new List<int>();
        }

        public virtual void SetGeometrySaveInfo(ShapeSaveInfo saveInfo) { }

        public virtual void SetControlPoints(IList<int> points) { }

        #endregion

        protected double ArrowWidth
        {
            // This is the barb length along the line, 5 times the thickness, e.g. 10 for thickness
            // 2; ArrowHeight is half of it.
            get { return 10 * StrokeThickness / 2; }
        }

        protected double ArrowHeight
        {
            get { return 5 * StrokeThickness / 2; }
        }

        protected double MinValue => Size.Width > Size.Height ? Size.Height : Size.Width;

        #region Events

        public event System.EventHandler ShapeStrokeChanged;

        protected void OnShapeStrokeChanged()
        {
            ShapeStrokeChanged?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion

        #endregion Functions

        #region 依赖属性

        public static readonly DependencyProperty FillProperty =
                DependencyProperty.Register("Fill", typeof(Brush), typeof(ShapeBase), new PropertyMetadata(ShapeDefaultInfo.DefaultFill, FillChanged));

        private static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShapeBase)?.InvalidateVisual();
        }

        public static readonly DependencyProperty StrokeProperty =
                DependencyProperty.Register("Stroke", typeof(Brush), typeof(ShapeBase), new PropertyMetadata(new SolidColorBrush(Colors.Transparent), StrokeChanged));

        private static void StrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShapeBase)?.InvalidateVisual();
        }

        public static readonly DependencyProperty StrokeThicknessProperty =
                DependencyProperty.Register("StrokeThickness", typeof(double), typeof(ShapeBase), new PropertyMetadata(0d, StrokeThicknessChanged));

        private static void StrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = d as ShapeBase;
            if (s == null) return;
            // The test reads as (open AND at least two points AND any arrow) OR
            // RefreshWhenThicknessChange. These cases re-run RefreshKeyPoints because SetSize and
            // the arrow sizes read StrokeThickness; other shapes only repaint.
            if (!s.IsClosed && s.KeyPoints.Count > 1 && (s.StartArrow != ArrowType.None || s.EndArrow != ArrowType.None) ||
                s.RefreshWhenThicknessChange)
            {
                s.RefreshKeyPoints();
            }

            s.InvalidateVisual();
        }

        public static readonly DependencyProperty PropertyTypeProperty =
                DependencyProperty.Register("DashStyle", typeof(LineType), typeof(ShapeBase), new PropertyMetadata(LineType.None, DashStyleChanged));

        private static void DashStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = d as ShapeBase;
            if (s == null) return;
            s.SetDashStyle((LineType)e.NewValue);
            s.InvalidateVisual();
        }

        public static readonly DependencyProperty StartArrowProperty =
                DependencyProperty.Register("StartArrow", typeof(ArrowType), typeof(ShapeBase), new PropertyMetadata(ArrowType.None, ArrowTypeChanged));

        public static readonly DependencyProperty EndArrowProperty =
                DependencyProperty.Register("EndArrow", typeof(ArrowType), typeof(ShapeBase), new PropertyMetadata(ArrowType.None, ArrowTypeChanged));

        private static void ArrowTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = d as ShapeBase;
            // This is skipped while there are no key points, e.g. arrows set before a subclass
            // assigns its points. Otherwise the box, control points and geometry are rebuilt.
            if (s == null || s.KeyPoints.Count < 1) return;
            s.RefreshKeyPoints();
            s.InvalidateVisual();
        }

        private PointCollection _keyPoints;

        #endregion 依赖属性
    }
}
