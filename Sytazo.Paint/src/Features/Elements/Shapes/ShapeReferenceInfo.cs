/*
 * Holds app-wide style defaults for new shapes and text: fill, stroke, thickness, line and dash
 * style, font size, colour and name. Each property reads and writes its private static field
 * directly, with no validation and no change notification, so a new value is seen only by code
 * that reads it afterwards. The deprecated FontFamily is kept, but any use of it fails to compile.
 */
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Framework;
using Sytazo.Windows.TextEditorPlus.Api;

using System.ComponentModel;

using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes
{

    /// <summary>
    /// 中心保存最原始的使用幻灯片绘制对象的属性（描边厚度、描边颜色、线条类型(实线或虚线)），其余绘制对象均参考此对象
    /// </summary>
    public static class ShapeReferenceInfo
    {
        /// <summary>
        /// 四边形和椭圆和引出线等图形的填充色
        /// </summary>
        public static Brush Fill
        {
            get => fill;
            set => fill = value;
        }

        /// <summary>
        /// 四边形和椭圆和引出线等图形的边框厚度
        /// </summary>
        public static double StrokeThickness
        {
            get => strokeThickness;
            set => strokeThickness = value;
        }

        /// <summary>
        /// 四边形和椭圆和引出线等图形的笔触颜色
        /// </summary>
        public static Brush Stroke
        {
            get => stroke;
            set => stroke = value;
        }

        /// <summary>
        /// 四边形和椭圆和引出线等图形的线条类型（实线或虚线）
        /// </summary>
        public static LineType LineType
        {
            // Starts as LineType.None and DashStyleType.None until a caller picks a style.
            get => lineType;
            set => lineType = value;
        }

        /// <summary>
        /// 矩形/椭圆笔触样式
        /// </summary>
        public static DashStyleType DashStyle
        {
            get => dashStyle;
            set => dashStyle = value;
        }

        /// <summary>
        /// 文本字号
        /// </summary>
        public static double FontSize
        {
            get => fontSize;
            set => fontSize = value;
        }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public static Brush FontForeground
        {
            get => fontForeground;
            set => fontForeground = value;
        }

        /// <summary>
        /// 为了有更好的字体回退策略，请使用 FontName 替代。
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [System.Obsolete( "为了有更好的字体回退策略，请使用 FontName 替代。", error: true )]
        public static string FontFamily
        {
            get => fontFamily;
            set => fontFamily = value;
        }

        /// <summary>
        /// 字体名称
        /// <para>请使用此名称，保存为具体的字体名称。</para>
        /// </summary>
        public static FontName FontName
        {
            get => fontName;
            set => fontName = value;
        }

        /// <summary>
        /// Starts as null; callers must assign the brushes before relying on them.
        /// </summary>
        private static Brush fill = null;
        /// <summary>
        /// NaN marks a thickness that has not been set, which keeps it distinct from a deliberate
        /// 0. Because NaN never equals itself, test it with double.IsNaN.
        /// </summary>
        private static double strokeThickness = double.NaN;
        private static Brush stroke = null;
        private static LineType lineType = LineType.None;
        private static DashStyleType dashStyle = DashStyleType.None;
        /// <summary>
        /// Starts at 0, and fontForeground starts at null, until they are assigned.
        /// </summary>
        private static double fontSize;
        private static Brush fontForeground;
        private static string fontFamily;
        private static FontName fontName;
    }
}
