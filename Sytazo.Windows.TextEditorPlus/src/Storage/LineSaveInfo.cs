/*
 * Serializable position of one line, stored as StartOffset and Length under keys of the same
 * names; both are plain ints set without validation, so any value, negative included, is kept as
 * given.
 */
using Sytazo.Storage;

namespace Sytazo.Windows.TextEditorPlus.Storage {
    [SaveInfoContract("LineProperty")]
    public class LineSaveInfo : SaveInfo {
        private int _startOffset;
        private int _length;

        [SaveInfoMember("StartOffset", Description = "相对于段落的行起始偏移量")]
        public int StartOffset {
            get => _startOffset;
            set => _startOffset = value;
        }

        [SaveInfoMember("Length", Description = "行包括的字符数量")]
        public int Length {
            get => _length;
            set => _length = value;
        }
    }
}
