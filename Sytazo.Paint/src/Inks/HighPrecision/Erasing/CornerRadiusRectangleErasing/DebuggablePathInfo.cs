using System.Windows;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing.CornerRadiusRectangleErasing
{
    /// <summary>
    /// 可被调试的路径的信息
    /// </summary>
    public class DebuggablePathInfo : 两个圆角矩形相连后所得的包含途径范围的图形信息
    {
        /// <summary>
        /// 上一个圆角矩形端点与下一个圆角矩形的端点连接的线段
        /// </summary>
        public 直线或线段 位置连线 { get; internal set; }

        /// <summary>
        /// 两个圆角矩形四面相连的端点线
        /// </summary>
        public 直线或线段 路径圆心连线1 { get; internal set; }

        /// <summary>
        /// 两个圆角矩形四面相连的端点线
        /// </summary>
        public 直线或线段 路径圆心连线2 { get; internal set; }
    }
}
