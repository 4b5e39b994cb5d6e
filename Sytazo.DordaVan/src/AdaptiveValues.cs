using Sytazo.Windows;
using System.Collections.Generic;
using Sytazo.GurnetUI;
using System.Windows;

namespace Sytazo.DordaVan
{
    /// <summary>
    /// 自适应值
    /// 定义 XGA、WXGA、HD、FHD、UHD 值常量
    /// </summary>
    public static class AdaptiveValues
    {

        #region XGA

        /// <summary>
        /// XGA 最小宽度
        /// </summary>
        public const double XgaWidth = 0;

        /// <summary>
        /// WXGA 最小宽度
        /// </summary>
        public const double WxgaWidth = 1100;

        /// <summary>
        /// HD 最小宽度
        /// </summary>
        public const double HdWidth = 0;

        /// <summary>
        /// FHD 最小宽度
        /// </summary>
        public const double FhdWidth = 1500;

        /// <summary>
        /// UHD 最小宽度
        /// </summary>
        public const double UhdWidth = 3000;

        #region size

        /// <summary>
        /// XGA 分辨率
        /// </summary>
        public static readonly Size Xga = new Size(0, 0);

        /// <summary>
        /// WXGA 分辨率
        /// </summary>
        public static readonly Size Wxga = new Size(1100, 618);

        /// <summary>
        /// HD 分辨率
        /// </summary>
        public static readonly Size Hd = new Size(0, 0);

        /// <summary>
        /// FHD 分辨率
        /// </summary>
        public static readonly Size Fhd = new Size(1500, 840);

        /// <summary>
        /// UHD 分辨率
        /// </summary>
        public static readonly Size Uhd = new Size(3000, 1680);

        /// <summary>
        /// 尺寸改变的尺度
        /// </summary>
        public static readonly double[] WidthList = new double[] { 0, 1500, 3000 };

        #endregion

        #endregion

        /// <summary>
        /// 资源文件名格式对象
        /// </summary>
        public static readonly IAdaptiveResourceInfo ResourceFormats = new AdaptiveResourceFormatObject();

        /// <summary>
        /// Callers see this object only as IAdaptiveResourceInfo through ResourceFormats, so
        /// reaching the Size-keyed members needs a cast to IAdaptiveResourceInfo2, which this class
        /// also implements.
        /// </summary>
        private class AdaptiveResourceFormatObject : IAdaptiveResourceInfo2, IAdaptiveResourceInfo
        {
            /// <summary>
            /// 所有自适应资源格式表
            /// </summary>
            Dictionary<double, string> IAdaptiveResourceInfo.AdaptiveResourceFormats { get; } = new Dictionary<double, string>();

            /// <summary>
            /// 所有自适应资源格式表 2
            /// </summary>
            Dictionary<Size, string> IAdaptiveResourceInfo2.AdaptiveResourceFormats2 { get; } = new Dictionary<Size, string>();

            /// <summary>
            /// 指定自适应条件的自适应值（宽度）
            /// </summary>
            /// <param name="condition">自适应条件</param>
            /// <param name="value">自适应值</param>
            public void AssignAdaptiveValue(AdaptiveCondition condition, double value)
            {
                // The width is stored unchanged with no range check, and a later call on the same
                // condition replaces it. For example, passing FhdWidth sets MinWindowWidth to
                // exactly 1500.
                condition.MinWindowWidth = value;
            }

            /// <summary>
            /// 指定自适应条件的自适应值（尺寸）
            /// </summary>
            /// <param name="condition">自适应条件</param>
            /// <param name="value">自适应值</param>
            public void AssignAdaptiveValue(AdaptiveCondition condition, Size value)
            {
                // The size is stored as given, so width and height stay paired. For example,
                // passing Fhd gives 1500 by 840. A later call on the same condition overwrites the
                // earlier size.
                condition.MinWindowSize = value;
            }

        }

    }
}
