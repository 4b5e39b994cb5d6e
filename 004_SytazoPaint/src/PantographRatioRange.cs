using System;
using System.Linq;

namespace Sytazo.Paint
{
    /// <summary>
    /// 空间比例界限。
    /// </summary>
    public struct PantographRatioRange
    {
        /// <summary>
        /// 初始化 <see cref="PantographRatioRange"/> 类的新实例。
        /// </summary>
        /// <param name="min">最小系数。</param>
        /// <param name="max">最大系数。</param>
        public PantographRatioRange(double min, double max) : this()
        {
            this.Min = min;
            this.Max = max;
        }

        /// <summary>
        /// 获取或设置最大系数。
        /// </summary>
        public double Max { get; set; }

        /// <summary>
        /// 获取或设置最小系数。
        /// </summary>
        public double Min { get; set; }

        /// <summary>
        /// 确保系数位于范围以内。
        /// </summary>
        /// <param name="ratio">要确认的系数。</param>
        /// <returns>在范围以内的新系数。</returns>
        public double EnsureRatioIsInRange(double ratio)
        {
            if (!double.IsNaN(this.Min))
            {
                ratio = Math.Max(ratio, this.Min);
            }
            if (!double.IsNaN(this.Max))
            {
                ratio = Math.Min(ratio, this.Max);
            }
            return ratio;
        }
    }
}
