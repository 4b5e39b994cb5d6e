/*
 * Groups the parts of a parsed path: straight-line points, Bezier data and arc data. The Bezier
 * and arc holders are created once and cannot be replaced. The point list can be set and starts
 * out null.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    ///     路径数据
    /// </summary>
    public class PathResolveInfos
    {
        private readonly BezierInfos bezierInfos = new BezierInfos();

        private readonly ArcInfos arcInfos = new ArcInfos();

        /// <summary>
        ///     直线点序列
        /// </summary>
        private List<Point> points;

        /// <summary>
        ///     贝塞尔绘点信息
        /// </summary>
        public BezierInfos BezierInfos => this.bezierInfos;

        /// <summary>
        ///     圆弧绘点信息
        /// </summary>
        public ArcInfos ArcInfos => this.arcInfos;

        public List<Point> Points
        {
            get => this.points;
            set => this.points = value;
        }
    }
}
