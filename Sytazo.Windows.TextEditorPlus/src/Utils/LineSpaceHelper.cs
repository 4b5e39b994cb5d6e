/*
 * Converts a line-space setting into the extra space rendered for a run, from its font size and
 * the rendering font family's LineSpacing. Also maps a PowerPoint line-spacing value onto this
 * editor's scale.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 行间距辅助类
    /// </summary>
    public static class LineSpaceHelper
    {
        /// <summary>
        /// 经过RunProperty属性值调整的LineSpace
        /// </summary>
        /// <param name="runProperty">RunProperty属性对象</param>
        /// <param name="lineSpace">设置的行间距</param>
        public static double CalcRenderLineSpace(RunProperty runProperty, double lineSpace)
        {
            var fontSize = runProperty.FontSize;
            var fontName = runProperty.FontName;

            return CalcRenderLineSpace(lineSpace, fontSize, fontName);
        }

        private static double CalcRenderLineSpace(double lineSpace, double fontSize, FontName fontName)
        {
            var fontFamilyLineSpacing = fontName.GetRenderingFontFamily().LineSpacing;

            return CalcRenderLineSpace(lineSpace, fontSize, fontFamilyLineSpacing);
        }

        private static double CalcRenderLineSpace(double lineSpace, double fontSize, double fontFamilyLineSpacing)
        {
            // Example: font size 40, family LineSpacing 1.2 and lineSpace 2 give 40 × 1.2 × 1 / 10
            // = 4.8. A lineSpace of 1 gives 0, and values below 1 give a negative amount.
            return fontSize * fontFamilyLineSpacing * (lineSpace - 1d) / 10;
        }

        /// <summary>
        /// 将 powerpoint 基于官方格式保存的文档打开时的行间隔转化为 TextEditorPlus 的行间隔。
        /// </summary>
        /// <param name="pptOriginLineSpacing">Powerpoint 读取时的原始值。</param>
        /// <param name="fontFamilyLineSpacing"></param>
        /// <returns></returns>
        /// <remarks>此方法将已有实现进行了内联。</remarks>
        [PublicAPI]
        public static double PptLineSpacingToTextEditorPlusLineSpacing(double pptOriginLineSpacing, double fontFamilyLineSpacing)
        {
            // Example: pptOriginLineSpacing 1 with fontFamilyLineSpacing 1.2 gives (1.2018 +
            // 0.0034 − 1.2) × 10 / 1.2 + 1 ≈ 1.043.
            return (1.2018 * pptOriginLineSpacing + 0.0034 - fontFamilyLineSpacing) * 10 / fontFamilyLineSpacing + 1;
        }
    }
}
