/*
 * Tracks the area the eraser sweeps between two successive touch events for circle erasing.
 * Move(in EraserTouchEventArgs) turns each event into a 圆 of radius Width/2. The first event only
 * sets the previous 圆; each later distinct event makes the last event's 圆 the previous one, then
 * builds the current 圆 and the 两圆轨迹 joining the two. Hit testing, bounds, the can-erase check and
 * the eraser geometry all read that 两圆轨迹, falling back to the previous 圆 alone until a second
 * event arrives. The eraser geometry is cached until the next Move.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CircleErasing;

internal class CircleErasingTester : ErasingTesterBase, IErasingTester
{
    #region 字段

    private 圆 _当前落点的圆;
    private 两圆轨迹 _当前轨迹线;
    /// <summary>
    /// The default of 75 applies only until a Move sets a radius.
    /// </summary>
    private double _半径 = 75;
    private Point _当前落点;
    private 圆 _前一个落点圆;
    private Point _前一个落点; //前一个要移动过来的点
    /// <summary>
    /// Null until the first event; after that it holds the last event accepted, which is used to
    /// rebuild the previous 圆.
    /// </summary>
    private EraserTouchEventArgs? _lastEraserTouchEventArgs; //擦除传过来的擦除事件参数
    private Geometry _eraserGeometry;

    #endregion

    #region IErasingTester

    /// <summary>
    /// 根据指针移动的情况，重新计算轨迹图
    /// </summary>
    /// <param name="point"></param>
    public void Move(Point point)
    {
        Move(point, 半径);
    }

    /// <summary>
    /// Builds the current 圆 around point and the 两圆轨迹 from 前一个落点圆 to it; 前一个落点圆 must already be set
    /// by SetLastPoint, because its method is called here.
    /// </summary>
    public void Move(Point point, double 半径 = 75)
    {
        this._当前落点 = point;
        this.半径 = 半径;

        当前落点的圆 = new 圆(_当前落点, 半径);

        //求两个落点圆之间的轨迹，用于绘图
        var 当前轨迹线 = 前一个落点圆.求两圆轨迹线(当前落点的圆);
        this.当前轨迹线 = 当前轨迹线;

        // Clears the cached eraser geometry so GetEraserGeometry rebuilds it for the new 两圆轨迹.
        _eraserGeometry = null;
    }

    /// <summary>
    /// 根据指针移动的情况，重新计算轨迹图
    /// </summary>
    /// <param name="半径">新的半径大小</param>
    public void Move(double 半径)
    {
        // Keeps the last current point and changes only the radius.
        Point point = _当前落点;

        Move(point, 半径);
    }

    #endregion

    #region 属性

    /// <summary>
    /// 当前指针所在的圆
    /// </summary>
    private 圆 当前落点的圆
    {
        get { return _当前落点的圆; }
        set { _当前落点的圆 = value; }
    }

    /// <summary>
    /// 判断某点是否包含在轨迹图之内。由于同时判断两个圆和一个四边形，因此比简单的判断点更复杂
    /// </summary>
    public bool HitTest(Point point)
    {
        if (this.当前轨迹线 == null)
        {
            // Before any 两圆轨迹 exists, only the previous 圆 (the first touch) counts; if neither is
            // set, nothing is hit.
            return 前一个落点圆 != null && 前一个落点圆.Contains(point);
        }

        if (this.当前轨迹线.Contains(point))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 当前需要绘图的轨迹线
    /// </summary>
    private 两圆轨迹 当前轨迹线
    {
        get { return _当前轨迹线; }
        set { _当前轨迹线 = value; }
    }

    /// <summary>
    /// 获取当前几何图。
    /// </summary>
    public Geometry GetCurrentGeometry()
    {
        // Needs a 两圆轨迹, which means at least two distinct events. The closed polyline runs through
        // its four points in stored order and leaves out the end circles.
        var geometry = this.当前轨迹线;
        var pathFigure = new PathFigure(geometry.四边形的点集[0], new PathSegment[]
            {
                new PolyLineSegment(geometry.四边形的点集, true),
            },
            true);
        var geometry2 = new PathGeometry(new PathFigure[]
        {
            pathFigure
        });

        return geometry2;
    }

    /// <summary>
    /// 半径大小
    /// </summary>
    private double 半径
    {
        get { return _半径; }
        set { _半径 = value; }
    }

    /// <param name="point"></param>
    /// <param name="半径">要设置的上一个绘图的圆的半径</param>
    public void SetLastPoint(Point point, double 半径 = 75)
    {
        this._前一个落点 = point;

        this.前一个落点圆 = new 圆(_前一个落点, 半径);
    }

    /// <summary>
    /// 前一个落点的圆
    /// </summary>
    private 圆 前一个落点圆
    {
        get { return _前一个落点圆; }
        set { _前一个落点圆 = value; }
    }

    private EraserTouchEventArgs? LastEraserTouchEventArgs
    {
        get { return _lastEraserTouchEventArgs; }
        set { _lastEraserTouchEventArgs = value; }
    }

    /// <summary>
    ///  指针处理所代理的擦除器如果用轨迹化的工具来擦除，传递擦除事件参数，呼叫绘图图形
    /// </summary>
    /// <param name="eraserTouchEventArgs"></param>
    public override void Move(in EraserTouchEventArgs eraserTouchEventArgs)
    {
        if (this.LastEraserTouchEventArgs.HasValue)
        {
            var value = this.LastEraserTouchEventArgs.Value;
            // An event equal to the last one is ignored, so the 两圆轨迹 and the cached geometry stay
            // as they are.
            if (value.Equals(eraserTouchEventArgs))
            {
                return;
            }
            else
            {
                // The previous event's position and half width become the new previous 圆, so each
                // 两圆轨迹 spans only the latest pair of events.
                this.SetLastPoint(value.Position, value.Width / 2);
            }
        }
        else //说明这是刚开始下落，地址不变
        {
            // On the first event, the method stores it as the previous 圆 and returns without
            // building a 两圆轨迹, so hit tests see only this 圆.
            this.SetLastPoint(eraserTouchEventArgs.Position, eraserTouchEventArgs.Width / 2);
            this.LastEraserTouchEventArgs = eraserTouchEventArgs;
            return;
        }

        this.LastEraserTouchEventArgs = eraserTouchEventArgs;
        this.Move(eraserTouchEventArgs.Position, eraserTouchEventArgs.Width / 2);
    }

    protected override bool CheckErasedPoint(Point point)
    {
        return this.HitTest(point);
    }

    protected override Rect GetCurrentBounds()
    {
        var geometry = this.当前轨迹线;

        #region 橡皮擦范围判断

        if (geometry == null)
        {
            var c = 前一个落点圆;
            // Before a second event, the bounds are those of the previous 圆, or Rect.Empty when no
            // event has arrived.
            return c != null ? c.Bounds : Rect.Empty;
        }
        else
        {
            return geometry.GetBounds();
        }

        #endregion
    }

    protected override bool CheckCanEraseTest()
    {
        #region 判断是否可以擦除

        // False only when no event has been seen at all.
        if (this.当前轨迹线 == null && 前一个落点圆 == null)
        {
            return false;
        }

        #endregion

        return true;
    }

    protected override Geometry GetEraserGeometry()
    {
        // Returns Geometry.Empty until a 两圆轨迹 exists.
        if (this.当前轨迹线 == null)
        {
            return Geometry.Empty;
        }

        if (null == _eraserGeometry)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            using (var context = streamGeometry.Open())
            {
                // The quadrilateral is filled and left open, since filling treats it as closed;
                // its segments are unstroked because only the area is used.
                context.BeginFigure(当前轨迹线.四边形的点集[0], true, false);
                context.LineTo(当前轨迹线.四边形的点集[1], false, false);
                context.LineTo(当前轨迹线.四边形的点集[2], false, false);
                context.LineTo(当前轨迹线.四边形的点集[3], false, false);
            }

            // Both circles and the quadrilateral are flattened to polylines with an absolute
            // tolerance of 0.05 before they are combined.
            const double flatteningTolerance = 0.05;

            var circleGeometry1 = new EllipseGeometry(当前轨迹线.圆1.Bounds);
            var path1 = circleGeometry1.GetFlattenedPathGeometry(flatteningTolerance, ToleranceType.Absolute);

            var circleGeometry2 = new EllipseGeometry(当前轨迹线.圆2.Bounds);
            var path2 = circleGeometry2.GetFlattenedPathGeometry(flatteningTolerance, ToleranceType.Absolute);

            var path3 = streamGeometry.GetFlattenedPathGeometry(flatteningTolerance, ToleranceType.Absolute);

            // The union of the first 圆 with the union of the quadrilateral and the second 圆 gives
            // the whole swept shape, which is kept as the cache until the next Move.
            var 一个平四加上两边圆的图形 = Geometry.Combine(path1,
                Geometry.Combine(path3, path2, GeometryCombineMode.Union, Transform.Identity),
                GeometryCombineMode.Union,
                Transform.Identity);
            _eraserGeometry = 一个平四加上两边圆的图形;
            return 一个平四加上两边圆的图形;
        }
        else
        {
            return _eraserGeometry;
        }
    }

    #endregion
}
