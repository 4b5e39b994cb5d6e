/*
 * Character constants for tokens of the WPF path markup syntax: the F0/F1 fill-rule prefix, the
 * move command that opens a figure, and the line, cubic Bézier, quadratic Bézier, arc and close
 * commands. In each pair the uppercase form takes absolute coordinates and the lowercase form
 * relative ones; Z and z both just close the figure.
 */
namespace Sytazo.Paint.Framework
{
    // Path 图形数据语法 或 Geometry 几何图形数据语法
    internal static class PathFigureSyntax
    {
        #region 判断填充(FillRule)是否为 EvenOdd(奇交偶非填充模式)
        /// <summary>
        /// F0 selects EvenOdd and F1 selects Nonzero; in markup this prefix must come before the
        /// first command.
        /// </summary>
        public const string FillRuleEvenOdd = "F0";
        public const string FillRuleNonzero = "F1";
        #endregion

        #region 绝对坐标起始和相对坐标起始
        public const char AbsoluteStartPointChar = 'M';
        public const char RelativeStartPointChar = 'm';
        #endregion

        #region 判断线段
        public static readonly char[] LineChars = new[] { 'L', 'l' };
        #endregion

        #region 判断贝塞尔曲线
        public static readonly char[] CubicBezierChars = new[] { 'C', 'c' };
        public static readonly char[] QuadraticBezierChars = new[] { 'Q', 'q' };
        public static readonly char[] ArcChars = new[] { 'A', 'a' };    // 圆弧部分
        #endregion

        #region 判断闭合
        public static readonly char[] CloseChars = new[] { 'Z', 'z' };
        #endregion
    }
}
