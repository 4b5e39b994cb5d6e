using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    /// <summary>
    /// 虚线边框类型，边框直接可以直接赋值虚线类型
    /// </summary>
    public static class BorderDashArray
    {
        /// <summary>
        /// 实线
        /// </summary>
        public static readonly DoubleCollection Normal = new DoubleCollection();

        /// <summary>
        /// 虚线
        /// </summary>
        public static readonly DoubleCollection Dash = new DoubleCollection { 2, 2 };

        /// <summary>
        /// 点划线
        /// </summary>
        public static readonly DoubleCollection DotDash = new DoubleCollection { 5, 3 };

        /// <summary>
        /// 长划线
        /// </summary>
        public static readonly DoubleCollection LongDash = new DoubleCollection { 10, 2, 2, 2 };
    }
}
