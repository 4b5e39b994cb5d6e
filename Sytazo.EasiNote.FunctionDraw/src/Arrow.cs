/*
 * Draws one coordinate axis as a WPF shape: a line from StartPoint to EndPoint, with an optional
 * two-barb arrowhead at EndPoint, plus tick marks, numeric labels, optional dashed grid lines and
 * cap labels. The line and arrowhead come from DefiningGeometry, which refills one reused
 * StreamGeometry through DrawGeometry. OnRender draws the ticks and text directly and then calls
 * the base render, which strokes that geometry. Most dependency properties carry AffectsRender, so
 * setting them schedules a new render. Changing either point also raises a "Length" notification
 * for bindings on the computed Length.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Windows.Annotations;

namespace Sytazo.EasiNote.FunctionDraw
{
    /// <summary>
    /// 带箭头的坐标轴
    /// </summary>
    internal sealed class Arrow : Shape, INotifyPropertyChanged
    {
        #region 依赖属性

        /// <summary>
        /// Sideways reach of each arrowhead barb from the axis line, in device-independent units
        /// (default 7).
        /// </summary>
        public static readonly DependencyProperty ArrowHeightProperty =
            DependencyProperty.Register(nameof(ArrowHeight), typeof(double), typeof(Arrow),
                new FrameworkPropertyMetadata(7d, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Distance each barb's base lies back from the tip along the axis (default 15). It also
        /// shifts the EndCap label right on vertical axes.
        /// </summary>
        public static readonly DependencyProperty ArrowWidthProperty =
            DependencyProperty.Register(nameof(ArrowWidth), typeof(double), typeof(Arrow),
                new FrameworkPropertyMetadata(15d, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Length is computed from the two points, so a change of EndPoint or StartPoint is also
        /// reported to INotifyPropertyChanged listeners as a "Length" change.
        /// </summary>
        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register(nameof(EndPoint), typeof(Point), typeof(Arrow),
                new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsRender,
                    EndPointPropertyChangedCallback));

        /// <summary>
        /// Shares the EndPoint callback, so moving either end raises the "Length" notification.
        /// </summary>
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register(nameof(StartPoint), typeof(Point), typeof(Arrow),
                new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsRender,
                    EndPointPropertyChangedCallback));

        /// <summary>
        /// Value per tick step: the label at tick i shows Unit times i.
        /// </summary>
        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register(nameof(Unit), typeof(double), typeof(Arrow),
                new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// When true, every tick also gets a dashed line across the axis, sized by LeftLength and
        /// RightLength.
        /// </summary>
        public static readonly DependencyProperty ShwoGridLinesProperty =
        DependencyProperty.Register(nameof(ShwoGridLines), typeof(bool), typeof(Arrow),
                new FrameworkPropertyMetadata(false,FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Pixel spacing between ticks; ValidateValueCallback only accepts 20 to 1000, so the
        /// default of 40 passes.
        /// </summary>
        public static readonly DependencyProperty GapProperty =
            DependencyProperty.Register(nameof(Gap), typeof(int), typeof(Arrow),
                new FrameworkPropertyMetadata(40, FrameworkPropertyMetadataOptions.AffectsRender), ValidateValueCallback);

        /// <summary>
        /// StartCap and EndCap use plain PropertyMetadata without AffectsRender, so changing only
        /// these does not by itself request a new render.
        /// </summary>
        public static readonly DependencyProperty StartCapProperty =
            DependencyProperty.Register(nameof(StartCap), typeof(string), typeof(Arrow),
                new PropertyMetadata());

        public static readonly DependencyProperty EndCapProperty =
            DependencyProperty.Register(nameof(EndCap), typeof(string), typeof(Arrow),
                new PropertyMetadata());

        /// <summary>
        /// Flips the side of the axis the ticks point to by negating the perpendicular in OnRender.
        /// </summary>
        public static readonly DependencyProperty IsScaleReverseProperty =
            DependencyProperty.Register(nameof(IsScaleReverse), typeof(bool), typeof(Arrow),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// When true, tick labels are negated, e.g. Unit 0.5 at tick 3 shows -1.5.
        /// </summary>
        public static readonly DependencyProperty IsNagetiveProperty =
            DependencyProperty.Register(nameof(IsNagetive), typeof(bool), typeof(Arrow),
                new FrameworkPropertyMetadata(false,FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Controls both the arrowhead barbs in DrawGeometry and whether EndCap is drawn at all.
        /// </summary>
        public static readonly DependencyProperty HasArrowProperty =
            DependencyProperty.Register(nameof(HasArrow), typeof(bool), typeof(Arrow),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// How far the dashed grid line reaches on the side opposite the ticks; RightLength sets
        /// its reach on the tick side.
        /// </summary>
        public static readonly DependencyProperty LeftLengthProperty =
            DependencyProperty.Register(nameof(LeftLength), typeof(double), typeof(Arrow),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty RightLengthProperty =
            DependencyProperty.Register(nameof(RightLength), typeof(double), typeof(Arrow),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        public double ArrowHeight
        {
            get { return (double)GetValue(ArrowHeightProperty); }
            set { SetValue(ArrowHeightProperty, value); }
        }

        public double ArrowWidth
        {
            get { return (double)GetValue(ArrowWidthProperty); }
            set { SetValue(ArrowWidthProperty, value); }
        }

        private static void EndPointPropertyChangedCallback(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            var arrow = (Arrow)dp;
            arrow.RaisePropertyChanged("Length");
        }

        public Point EndPoint
        {
            get { return (Point)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }

        public Point StartPoint
        {
            get { return (Point)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }

        public bool ShwoGridLines
        {
            get { return (bool)GetValue(ShwoGridLinesProperty); }
            set { SetValue(ShwoGridLinesProperty, value); }
        }

        public double Unit
        {
            get { return (double)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        /// <summary>
        /// WPF runs this on every value given to Gap, and a false result makes SetValue throw an
        /// ArgumentException. The bounds 20 and 1000 are inclusive.
        /// </summary>
        private static bool ValidateValueCallback(object value)
        {
            var gap = (int)value;
            return (gap >= 20) && (gap <= 1000);
        }

        public int Gap
        {
            get { return (int)GetValue(GapProperty); }
            set { SetValue(GapProperty, value); }
        }

        public string StartCap
        {
            get { return (string)GetValue(StartCapProperty); }
            set { SetValue(StartCapProperty, value); }
        }

        public string EndCap
        {
            get { return (string)GetValue(EndCapProperty); }
            set { SetValue(EndCapProperty, value); }
        }

        public bool IsScaleReverse
        {
            get { return (bool)GetValue(IsScaleReverseProperty); }
            set { SetValue(IsScaleReverseProperty, value); }
        }

        public bool IsNagetive
        {
            get { return (bool) GetValue(IsNagetiveProperty); }
            set { SetValue(IsNagetiveProperty, value); }
        }

        public bool HasArrow
        {
            get { return (bool)GetValue(HasArrowProperty); }
            set { SetValue(HasArrowProperty, value); }
        }

        public double LeftLength
        {
            get { return (double)GetValue(LeftLengthProperty); }
            set { SetValue(LeftLengthProperty, value); }
        }

        public double RightLength
        {
            get { return (double)GetValue(RightLengthProperty); }
            set { SetValue(RightLengthProperty, value); }
        }

        #endregion

        #region 非依赖属性

        /// <summary>
        /// This is not a dependency property, so bindings see changes only through the "Length"
        /// notification raised when EndPoint or StartPoint changes.
        /// </summary>
        public double Length
        {
            get { return (EndPoint - StartPoint).Length; }
        }

        #endregion

        private const double FontSize = 16;
        private readonly StreamGeometry _streamGeometry;
        /// <summary>
        /// One shared typeface used for all tick and cap labels of every Arrow.
        /// </summary>
        private static readonly Typeface Typeface = new Typeface("Arial");

        public Arrow()
        {
            _streamGeometry = new StreamGeometry();
        }

        #region Override

        /// <summary>
        /// Every read reopens the same StreamGeometry and fills it again from the current points.
        /// Disposing the context through the using block finishes the geometry before it is
        /// returned.
        /// </summary>
        protected override System.Windows.Media.Geometry DefiningGeometry
        {
            get
            {
                using (StreamGeometryContext context = _streamGeometry.Open())
                {
                    DrawGeometry(context);
                }

                return _streamGeometry;
            }
        }

        private void DrawGeometry(StreamGeometryContext context)
        {
           
            // Axes shorter than 10 units add no figures, so neither the line nor the arrowhead is
            // drawn.
            if (Point.Subtract(StartPoint, EndPoint).Length < 10)
            {
                return;
            }
            var x1 = StartPoint.X;
            var x2 = EndPoint.X;
            var y1 = StartPoint.Y;
            var y2 = EndPoint.Y;
            // Theta is the direction from the end back toward the start, so (cost, sint) is a unit
            // vector pointing back along the axis and (-sint, cost) is its perpendicular.
            var theta = Math.Atan2(y1 - y2, x1 - x2);
            var sint = Math.Sin(theta);
            var cost = Math.Cos(theta);

            var pt1 = StartPoint;
            var pt2 = EndPoint;
            // pt3 is the tip, moved ArrowWidth back along the axis and ArrowHeight to one side;
            // pt4 goes to the other side. Example: start (0,0), end (100,0) gives theta = pi, so
            // pt3 = (85,7) and pt4 = (85,-7).
            var pt3 = new Point(x2 + (ArrowWidth * cost - ArrowHeight * sint),
                y2 + (ArrowWidth * sint + ArrowHeight * cost));
            var pt4 = new Point(x2 + (ArrowWidth * cost + ArrowHeight * sint),
                y2 - (ArrowHeight * cost - ArrowWidth * sint));
            // The figure is left open so the axis stays a polyline; only stroked segments are
            // visible.
            context.BeginFigure(pt1, true, false);
            context.LineTo(pt2, true, true);
            if (HasArrow)
            {
                context.LineTo(pt3, true, true);
                // A second figure starts again at the tip so the second barb also comes out of the
                // tip, not out of pt3.
                context.BeginFigure(pt2, true, false);
                context.LineTo(pt4, true, true);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            //绘制垂直于坐标轴上的单位横线
                
            var vector = EndPoint - StartPoint;
            // unitV is the axis direction at length 1, and v3 is that direction turned 90 degrees;
            // it gives the tick and grid-line direction.
            var unitV = vector / vector.Length;
            var v3 = new Vector(-unitV.Y,unitV.X);
            if(IsScaleReverse)
            {
               v3 *= -1;    
            }
          
            // n is the number of Gap steps that fit. Because the loop runs while i < n, a 200-long
            // axis with Gap 40 gives n = 5 and ticks at 40, 80, 120 and 160, with none at
            // EndPoint.
            var n = vector.Length / Gap;
            // The 0.1 tolerance treats nearly axis-aligned lines as horizontal or vertical. Labels
            // on other slopes keep their top-left corner at the tick point.
            var horizontal = Math.Abs(unitV.Y) < 0.1;
            var vertical = Math.Abs(unitV.X) < 0.1;
            //箭身
            var pen =  new Pen(Stroke, StrokeThickness/2);
            //箭身-坐标轴的虚线
            var gridLinePen =
                new Pen(
                    new SolidColorBrush(Color.FromArgb(180, 0, 0, 0))
                    , Math.Round(StrokeThickness/4))
                {
                    DashStyle = new DashStyle(new double[] {2, 4},0)
                };
            // The loop starts at 1, so the origin at StartPoint gets no tick or number.
            for (var i = 1; i < n; i++)
            {
                var pt = StartPoint + (unitV*Gap)*i;
                drawingContext.DrawLine(pen, pt, pt + v3*5);
                if (ShwoGridLines)
                {
                    // The grid line passes through the tick point, reaching LeftLength against the
                    // tick side and RightLength along it.
                    drawingContext.DrawLine(gridLinePen, pt - v3 * LeftLength, pt + v3 * RightLength);
                }
                // Labels use the invariant culture, so decimals always use a point, whatever the
                // UI culture.
                var text =
                    new FormattedText((Unit*(IsNagetive ? -i : i)).ToString(CultureInfo.InvariantCulture),
                        CultureInfo.InvariantCulture,
                        FlowDirection, Typeface, FontSize,
                        Stroke);
                var textLocation = pt;
                // Horizontal axes centre the label under the tick. Vertical axes put it to the
                // left of the tick, centred on it vertically.
                if (horizontal)
                {
                    textLocation.X -= text.Width/2;
                    textLocation.Y += 5;
                }
                else if (vertical)
                {
                    textLocation.X -= text.Width + 5;
                    textLocation.Y -= text.Height/2;
                }
                drawingContext.DrawText(text, textLocation);
            }
            //绘制Begin + End
            if (!string.IsNullOrEmpty(StartCap))
            {
                var text = new FormattedText(StartCap,
                    CultureInfo.InvariantCulture,
                    FlowDirection, Typeface, FontSize, Stroke);

                // Places the start label with its right edge 5 units left of StartPoint and its
                // top 5 units below it.
                drawingContext.DrawText(text, StartPoint - new Vector(text.Width + 5, -5));
            }
            // The end label needs both a text and HasArrow, and it is drawn at size 24 rather than
            // the 16 used for the ticks.
            if (!string.IsNullOrEmpty(EndCap) && HasArrow)
            {
                var text = new FormattedText(EndCap, CultureInfo.InvariantCulture,
                    FlowDirection, Typeface, 24,
                    Stroke);
                var textLocation = EndPoint;
                if (horizontal)
                {
                    // On a rightward axis the label is shifted left by its width so it ends at the
                    // tip. In both horizontal directions it sits above the axis.
                    if (EndPoint.X > StartPoint.X)
                    {
                        textLocation.X -= text.Width;
                    }
                    textLocation.Y -= text.Height + 5;
                }
                else if (vertical)
                {
                    textLocation.X += ArrowWidth/2;
                    // On a downward axis (screen Y grows down) the label is raised by its height
                    // so its bottom meets the tip.
                    if (EndPoint.Y > StartPoint.Y)
                    {
                        textLocation.Y -= text.Height;
                    }
                }
                drawingContext.DrawText(text, textLocation);
            }

            // Calling the base last strokes the line and arrowhead geometry over the ticks and
            // labels already drawn.
            base.OnRender(drawingContext);

        }
        #endregion

        #region Property changed
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void RaisePropertyChanged(string propertyName)
        {
            // Reading the event into a local first means a handler removed on another thread
            // between the check and the call cannot cause a null call.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

       
        #endregion

    }
}
