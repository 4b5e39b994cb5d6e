/*
 * Shared dash patterns for WPF strokes, each listing dash and gap lengths in multiples of stroke
 * thickness; Normal is empty, which draws a solid line.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public static class DashCollection
    {
        // 此 DoubleCollection 中的元素指定了 线段宽度单位与间隙宽度单位交替排序的实线段列表
        public static readonly DoubleCollection Normal = new DoubleCollection();
        public static readonly DoubleCollection Dash = new DoubleCollection() { 2, 2 };
        public static readonly DoubleCollection DotDash = new DoubleCollection() { 5, 3 };
        public static readonly DoubleCollection LongDash = new DoubleCollection() { 10, 2, 2, 2 };
    }
}
