using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    ///     弧线模型
    /// </summary>
    public class ArcInfos
    {
        /// <summary>
        ///     数组下标
        /// </summary>
        public List<int> StartIndexes { get; set; } = new List<int>();

        /// <summary>
        ///     弧线信息
        /// </summary>
        public List<ArcInfo> Infos { get; set; } = new List<ArcInfo>();
    }

    /// <summary>
    ///     弧线信息
    /// </summary>
    public class ArcInfo
    {
        #region 属性

        /// <summary>
        ///     起始点
        /// </summary>
        public Point StartPoint { get; set; }

        /// <summary>
        ///     半径
        /// </summary>
        public Size RadiusSize { get; set; }

        /// <summary>
        ///     旋转角
        /// </summary>
        public double Rotation { get; set; }

        /// <summary>
        ///     是否是长周线
        /// </summary>
        public bool IsLargeArc { get; set; }

        /// <summary>
        ///     转动方向
        /// </summary>
        public SweepDirection SweepDirection { get; set; }

        /// <summary>
        ///     终点
        /// </summary>
        public Point EndPoint { get; set; }

        #endregion 属性
    }

    /// <summary>
    ///     Bezier模型
    /// </summary>
    public class BezierInfos
    {
        /// <summary>
        ///     贝塞尔
        /// </summary>
        public List<int> BezierIndexList { get; set; }

        /// <summary>
        ///     贝塞尔线类型
        /// </summary>
        public List<BezierType> BezierTypes { get; set; }

        /// <summary>
        ///     控制点下标
        /// </summary>
        [System.Obsolete]
        public List<int> ControlIndex { get; set; }

        /// <summary>
        ///     起始点
        /// </summary>
        public List<int> StartIndex { get; set; }

        /// <summary>
        /// The constructor is marked obsolete, yet it is the only way to build the type, and it
        /// fills every list so none is null.
        /// </summary>
        [System.Obsolete]
        public BezierInfos()
        {
            this.BezierIndexList = new List<int>();
            this.BezierTypes = new List<BezierType>();
            this.ControlIndex = new List<int>();
            // Of the four lists, only the BezierInfos constructor fills StartIndex; callers must
            // keep it aligned with BezierIndexList and BezierTypes by position.
            this.StartIndex = new List<int>();
        }
    }
}
