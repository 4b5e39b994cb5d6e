/*
 * Abstract save contract for an extended character embedded in text, declaring a logical centre
 * point and a size that every concrete subclass must implement.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Windows.TextEditorPlus.Storage {
    [SaveInfoContract("ExtCharSaveInfo", Description = "文本扩展字符")]
    public abstract class ExtCharSaveInfo : SaveInfo {
        [SaveInfoMember("LogicalCenter",
            Description = "图片的逻辑中心点")]
        public abstract Point LogicalCenter { get; set; }

        [SaveInfoMember("Size", Description = "图片的大小")]
        public abstract Size Size { get; set; }
    }
}
