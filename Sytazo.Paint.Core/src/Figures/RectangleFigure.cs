/*
 * Implements a four-point polygon figure that can also draw its circumscribed and inscribed
 * circles. Dragging sets the four corners from two opposite points. The circles are added to the
 * geometry only while the points still form a rectangle, and a transform that breaks the right
 * angles switches both circles off. The two visibility flags raise bubbling routed events when
 * they change and are persisted through SaveInfo.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Algorithm.MathLibrary;
using Sytazo.Windows.Graphics;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    [SavableTypeExport("Rectangle", "RectangleFigure")]
    public class RectangleFigure : PolygonFigureBase
    {
        private bool _isInCircleVisible;
        private bool _isCircumcircleVisible;

        #region 构造函数
        /// <summary>
        /// Passes a point count of four to the polygon base.
        /// </summary>
        public RectangleFigure() : base(4, true) { }
        #endregion 构造函数

        #region 属性:矩形的四个点
        /// <summary>
        /// The points are stored in perimeter order: 0 top-left, 1 top-right, 2 bottom-right, 3
        /// bottom-left. This is why BottomLeft and BottomRight map to indices 3 and 2.
        /// </summary>
        public SlidePoint TopLeft
        {
            get { return Points[0]; }
            private set { Points[0] = value; }
        }

        public SlidePoint TopRight
        {
            get { return Points[1]; }
            private set { Points[1] = value; }
        }

        public SlidePoint BottomLeft
        {
            // 特意反了一下
            get { return Points[3]; }
            private set { Points[3] = value; }
        }

        public SlidePoint BottomRight
        {
            // 特意反了一下
            get { return Points[2]; }
            private set { Points[2] = value; }
        }

        /// <summary>
        /// Accepts any angle within 0.5 of a multiple of 90, including 0 and 180. For example, 89.8
        /// gives a deviation of |89.8-90|=0.2, which passes. An angle of 0 gives a deviation of 90,
        /// and 90-90=0 also passes. An angle of 45 gives 45 on both tests and fails.
        /// </summary>
        private bool IsRightAngle(double angle)
        {
            var deviation = Math.Abs(Math.Abs(angle % 90) - 90);
            return deviation < 0.5 || 90 - deviation < 0.5;
        }

        public bool IsRectangle
        {
            get
            {
                // All four sides are checked, so each corner must meet at a right angle.
                var seg1 = new Line(Points[0], Points[1]);
                var seg2 = new Line(Points[1], Points[2]);
                var seg3 = new Line(Points[2], Points[3]);
                var seg4 = new Line(Points[3], Points[0]);
                AngleCompute computer = new AngleCompute();
                // Only element [0] of each AngleCompute result is tested. The pairs checked are
                // sides 1–2, 3–2, 3–4 and the opposite sides 1–3. The 1–3 pair passes when its
                // angle is near a multiple of 90, and 0 and 180 count as such.
                var angle12 = computer.AngleBetweenTwoLine(seg1, seg2);
                var angle23 = computer.AngleBetweenTwoLine(seg3, seg2);
                var angle13 = computer.AngleBetweenTwoLine(seg1, seg3);
                var angle34 = computer.AngleBetweenTwoLine(seg3, seg4);
                return IsRightAngle(angle12[0]) && IsRightAngle(angle23[0]) && IsRightAngle(angle13[0])
                    && IsRightAngle(angle34[0]);
            }
        }
        #endregion 属性:矩形的四个点

        #region 事件:内切圆外切圆的显示
        // 注册
        public static readonly RoutedEvent CircumcircleVisibilityChangedEvent =
            EventManager.RegisterRoutedEvent("CircumcircleVisibilityChangedEvent",
                RoutingStrategy.Bubble, typeof(CircumcircleVisibilityChangedHandler), typeof(RectangleFigure));

        public static readonly RoutedEvent IncircleVisibilityChangedEvent =
            EventManager.RegisterRoutedEvent("IncircleVisibilityChangedEvent",
                RoutingStrategy.Bubble, typeof(IncircleVisibilityChangedHandler), typeof(RectangleFigure));

        // Provide CLR accessors for the events
        public event CircumcircleVisibilityChangedHandler CircumcircleVisibilityChanged
        {
            add { AddHandler(CircumcircleVisibilityChangedEvent, value); }
            remove { RemoveHandler(CircumcircleVisibilityChangedEvent, value); }
        }

        // Provide CLR accessors for the events
        public event IncircleVisibilityChangedHandler IncircleVisibilityChanged
        {
            add { AddHandler(IncircleVisibilityChangedEvent, value); }
            remove { RemoveHandler(IncircleVisibilityChangedEvent, value); }
        }

        // This method raises the IncircleVisibilityChanged event
        private void RaiseIsInCircleVisibleChangedEvent(bool value)
        {
            // This runs before the setter assigns the field, so IsInCircleVisible still returns
            // the old value here. The args therefore carry the correct old and new values.
            var args = new CircleVisibilityChangedArgs(IsInCircleVisible, value) { RoutedEvent = IncircleVisibilityChangedEvent };
            RaiseEvent(args);
        }

        // This method raises the CircumcircleVisibilityChanged event
        private void RaiseIsCircumcircleVisibleChangedEvent(bool value)
        {
            var args = new CircleVisibilityChangedArgs(IsCircumcircleVisible, value) { RoutedEvent = CircumcircleVisibilityChangedEvent };
            RaiseEvent(args);
        }
        #endregion

        public bool IsInCircleVisible
        {
            get { return _isInCircleVisible; }
            set
            {
                // 没有改变时不响应事件
                if (value != _isInCircleVisible)
                {
                    RaiseIsInCircleVisibleChangedEvent(value);
                }
                _isInCircleVisible = value;
                
                InvalidateVisual();
            }
        }

        public bool IsCircumcircleVisible
        {
            get { return _isCircumcircleVisible; }
            set
            {
                // 没有改变时不响应事件
                if (value != _isCircumcircleVisible)
                {
                    RaiseIsCircumcircleVisibleChangedEvent(value);
                }
                _isCircumcircleVisible = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// For a rectangle, the inscribed circle shares the centre of the diagonal with the
        /// circumscribed circle.
        /// </summary>
        public SlidePoint IncircleCenter
        {
            get { return CircumcircleCenter; }
        }

        public double IncircleRadius
        {
            get
            {
                // The radius is half the shorter of sides 0–1 and 1–2. For example, sides of
                // length 10 and 6 give a radius of 3.
                var tmpX = (Points[0] - Points[1]);
                var tmpY = Points[1] - Points[2];
                return (tmpX.Length < tmpY.Length) ? tmpX.Length / 2.0 : tmpY.Length / 2.0;
            }
        }

        public SlidePoint CircumcircleCenter
        {
            get
            {
                // get center point
                var x = Points[2].X + (Points[0] - Points[2]).X / 2;
                var y = Points[2].Y + (Points[0] - Points[2]).Y / 2;
                return new SlidePoint(x, y);
            }
        }

        public double CircumcircleRadius
        {
            get
            {
                // get center point
                var centerPoint = CircumcircleCenter;

                // get length between courner point and center point
                var vector = centerPoint - Points[2];

                // get the radius
                var radius = vector.Length;
                return radius;
            }
        }

        #region ISavable
        public override SaveInfo GetObjectData()
        {
            var info = base.GetObjectData();
            info.SetBoolean("IsCircumcircleVisible", IsCircumcircleVisible);
            info.SetBoolean("IsInCircleVisible", IsInCircleVisible);
            return info;
        }

        public override void SetObjectData(SaveInfo info)
        {
            // Missing keys default to false. Assigning through the setters raises the change
            // events when the loaded value differs. The flags are set before the base class
            // restores the points.
            IsCircumcircleVisible = info.GetBoolean("IsCircumcircleVisible", false);
            IsInCircleVisible = info.GetBoolean("IsInCircleVisible", false);
            base.SetObjectData(info);
        }
        #endregion ISavable

        protected override void OnDraggingDrawing(SlidePoint startPoint, SlidePoint endPoint)
        {
            // SlideRect normalises the two drag points into corners. Dragging from any corner
            // therefore still gives the stored perimeter order.
            var slideRect = new SlideRect(startPoint, endPoint);
            TopLeft = slideRect.TopLeft;
            TopRight = slideRect.TopRight;
            BottomLeft = slideRect.BottomLeft;
            BottomRight = slideRect.BottomRight;
        }

        protected override void DrawGeometry(StreamGeometryContext context)
        {
            base.DrawGeometry(context);
            // The circles are skipped entirely while the shape is not a rectangle, even if the
            // flags are true.
            if (IsRectangle)
            {
                // The circles are drawn with the winding opposite to the polygon's point order.
                var direction = ArePolygonPointsInClockwiseOrder() ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                if (IsCircumcircleVisible)
                {
                    context.DrawCircle(CircumcircleCenter, CircumcircleRadius, direction);
                }
                if (IsInCircleVisible)
                {
                    context.DrawCircle(IncircleCenter, IncircleRadius, direction);
                }
            }
        }

        public override void Transform(Matrix matrix)
        {
            base.Transform(matrix);
            // A rotation keeps the right angles, so the flags survive. A skew that breaks them
            // clears both flags, which raises the change events.
            if (!IsRectangle)
            {
                IsCircumcircleVisible = false;
                IsInCircleVisible = false;
            }
        }
    }

    /// <summary>
    /// Carries the previous and new visibility for the circle visibility routed events.
    /// </summary>
    public class CircleVisibilityChangedArgs : RoutedEventArgs
    {
        public bool OldValue { get; private set; }

        public bool NewValue { get; private set; }

        public CircleVisibilityChangedArgs(bool oldValue, bool newValue)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }
    }
}
