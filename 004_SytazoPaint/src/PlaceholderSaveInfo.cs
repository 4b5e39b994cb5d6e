/*
 * Save contracts for placeholders: a positioned and sized placeholder, its text variant carrying
 * rich text, and a lighter record of type plus tips that is stored on elements through
 * ElementPlaceholderExtension.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditor.Storage;

namespace Sytazo.Paint
{
    [SaveInfoContract("Placeholder", Description = "页面占位符")]
    public class PlaceholderSaveInfo : SaveInfo
    {
        [SaveInfoMember("Type", IsRequired = true)]
        public PlaceholderType Type
        {
            get;
            set;
        }

        [SaveInfoMember("X", IsRequired = true)]
        public double X { get; set; }

        [SaveInfoMember("Y", IsRequired = true)]
        public double Y { get; set; }

        [SaveInfoMember("Width", IsRequired = true)]
        public double Width
        {
            get;
            set;
        }

        [SaveInfoMember("Height", IsRequired = true)]
        public double Height
        {
            get;
            set;
        }
    }

    [SaveInfoContract("TextPlaceholder", Description = "文本占位符")]
    public class TextPlaceholderSaveInfo : PlaceholderSaveInfo
    {
        /// <summary>
        /// SetToPlaceholder reads its plain text, the first line's alignment, the first run's font
        /// and the vertical alignment, and scales X, Y, Width and Height by its ratio.
        /// </summary>
        [SaveInfoMember("RichText")]
        public RichTextSaveInfo RichText
        {
            get;
            set;
        }
    }

    [SaveInfoContract("ElementPlaceholder", Description = "元素占位符")]
    public class ElementPlaceholderSaveInfo : SaveInfo
    {
        /// <summary>
        /// Not marked required, unlike PlaceholderSaveInfo.Type.
        /// </summary>
        [SaveInfoMember("Type")]
        public PlaceholderType Type
        {
            get;
            set;
        }

        [SaveInfoMember("Tips")]
        public string Tips
        {
            get;
            set;
        }
    }
}
