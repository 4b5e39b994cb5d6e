/*
 * Serializable save info for ImageChar, registered under the contract name "ImageCharSaveInfo" and
 * as an extension of RunSaveInfo. Its member attribute marks Source as required. LogicalCenter and
 * Size override the base members using the storage Point and Size types, which ImageChar casts to
 * and from the WPF types. TextEditorExtManager maps this type to ImageChar.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Windows.TextEditorPlus.Extensions.SupportedExtChars
{
    /// <summary>
    /// 图片扩展字符可以实现将一张图片变成一个字符用来显示和文本选择
    /// </summary>
    [SaveInfoContract("ImageCharSaveInfo", Description = "图片扩展字符的存储，用于放在文本框里面将图片当成字符")]
    [SaveInfoExtension("ImageCharSaveInfo", typeof(RunSaveInfo))]
    public class ImageCharSaveInfo : ExtCharSaveInfo
    {
        private Uri _source;
        private Point _logicalCenter;
        private Size _size;

        /// <summary>
        /// 图片对用的资源路径
        /// </summary>
        [SaveInfoMember("Source", IsRequired = true, Description = "图片源")]
        public Uri Source
        {
            get { return _source; }
            set { _source = value; }
        }

        [SaveInfoMember("LogicalCenter", Description = "图片的逻辑中心点")]
        public override Point LogicalCenter
        {
            get { return _logicalCenter; }
            set { _logicalCenter = value; }
        }

        [SaveInfoMember("Size", Description = "图片的大小")]
        public override Size Size
        {
            get { return _size; }
            set { _size = value; }
        }
    }
}
