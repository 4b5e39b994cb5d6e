using Sytazo.Windows.TextEditorPlus.Utils.Glyph;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    ///     文本字符的图元数据
    /// </summary>
    public class TextCharGlyphData
    {
        #region public property

        /// <summary>
        ///     字体大小
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        ///     图元
        /// </summary>
        public GlyphRun GlyphRun { get; set; }

        /// <summary>
        ///     图元数据
        /// </summary>
        public GlyphInfo GlyphInfo { get; set; }
        #endregion

    }
}
