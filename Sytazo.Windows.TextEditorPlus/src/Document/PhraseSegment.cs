/*
 * Holds a match's start, length and text; Contains treats the range as half-open, so Index +
 * Length is outside.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 词组分段
    /// </summary>
    public class PhraseSegment
    {
        // 词组所在的偏移
        public int Index { get; set; }

        // 词组所占长度
        public int Length { get; set; }

        public string Text { get; set; }

        public bool Contains(int index) => Index <= index && Index + Length > index;
    }
}
