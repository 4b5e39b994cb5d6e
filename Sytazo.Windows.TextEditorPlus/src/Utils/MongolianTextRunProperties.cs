/*
 * Adapts an editor run property to WPF TextFormatter run properties. The typeface comes from the
 * run's rendering font family, style and weight, while the size and foreground are captured at
 * construction, so later changes to the run property are not seen. Decorations, background and
 * effects are always null.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 由字符属性得到的 TextFormatter 字符属性
    /// </summary>
    internal class MongolianTextRunProperties : TextRunProperties
    {
        internal MongolianTextRunProperties(RunProperty runProperty)
        {
            Typeface = new Typeface(runProperty.FontName.GetRenderingFontFamily(), runProperty.FontStyle,
                runProperty.FontWeight, FontStretches.Normal);
            FontRenderingEmSize = runProperty.FontSize;
            ForegroundBrush = runProperty.Foreground;
        }

        public override Typeface Typeface { get; }

        public override double FontRenderingEmSize { get; }

        public override double FontHintingEmSize => FontRenderingEmSize;

        public override TextDecorationCollection TextDecorations => null;

        public override Brush ForegroundBrush { get; }

        public override Brush BackgroundBrush => null;

        public override CultureInfo CultureInfo => CultureInfo.CurrentUICulture;

        public override TextEffectCollection TextEffects => null;
    }
}
