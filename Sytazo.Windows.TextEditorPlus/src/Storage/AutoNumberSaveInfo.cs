/*
 * Holds the serializable state of automatic numbering: the numbering type and the number it starts
 * from, each stored under the key named in its SaveInfoMember attribute.
 */
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Storage {
    [SaveInfoContract("AutoNumber", Description = "自动项目符号")]
    public class AutoNumberSaveInfo : SaveInfo {
        private AutoNumberType _autoNumberType;
        private int _startAt;

        [SaveInfoMember("AutoNumberType",
            Description = "数字类型")]
        public AutoNumberType AutoNumberType {
            get => _autoNumberType;
            set => _autoNumberType = value;
        }

        /// <summary>
        /// No range check is made, so zero or negative start values are stored as given.
        /// </summary>
        [SaveInfoMember("StartAt",
            Description = "起始数字")]
        public int StartAt {
            get => _startAt;
            set => _startAt = value;
        }
    }
}
