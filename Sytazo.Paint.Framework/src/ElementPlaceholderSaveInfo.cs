using System.ComponentModel;
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 元素占位符保存信息。
    /// </summary>
    [SaveInfoContract("ElementPlaceholder", Description = "元素占位符")]
    [SaveInfoExtension("ElementPlaceholder", typeof(TextSaveInfo))]
    public class ElementPlaceholderSaveInfo : SaveInfo
    {
        /// <summary>
        /// 元素占位符类型。
        /// </summary>
        [SaveInfoMember("Type", Description = "元素占位符类型")]
        public PlaceholderType Type { get; set; }

        /// <summary>
        /// 元素占位符内容。
        /// </summary>
        [SaveInfoMember("Tips", Description = "元素占位符内容")]
        public string Tips { get; set; }
    }
}
