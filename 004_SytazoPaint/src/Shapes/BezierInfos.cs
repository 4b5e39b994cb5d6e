/*
 * Groups four lists of Bezier data: start-point indices, curve types, control-point indices and
 * start indices.
 */
using System.Collections.Generic;

namespace Sytazo.Paint.Shapes
{
    public class BezierInfos
    {
        /// <summary>
        /// 所有贝塞尔曲线的起始点索引
        /// </summary>
        public List<int> BezierIndexList { get; set; }
        /// <summary>
        /// 所有贝塞尔曲线的类型
        /// </summary>
        public List<BezierType> BezierTypes { get; set; }
        /// <summary>
        /// 所有贝塞尔曲线控制点索引列表
        /// </summary>
        public List<int> ControlIndex { get; set; }
        /// <summary>
        /// 所有贝塞尔曲线起始点索引列表
        /// </summary>
        public List<int> StartIndex { get; set; }

        /// <summary>
        /// Every list starts empty rather than null, so callers can add items at once. The public
        /// setters can still replace a list or set it to null.
        /// </summary>
        public BezierInfos()
        {
            this.BezierIndexList = new List<int>();
            this.BezierTypes = new List<BezierType>();
            this.ControlIndex = new List<int>();
            this.StartIndex = new List<int>();
        }
    }
}
