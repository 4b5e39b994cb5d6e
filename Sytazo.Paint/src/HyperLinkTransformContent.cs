using System.Collections.Generic;

#nullable enable
namespace Sytazo.Paint
{
    /// <summary>
    /// 超链接变换上下文
    /// </summary>
    public class HyperLinkTransformContent
    {
        /// <summary>
        /// 针对超链接所链接的内容，使用该键值来帮助转换具体的新的链接
        /// </summary>
        public IDictionary<string, string> OldNewElementIdPairs { get; set; } = new Dictionary<string, string>();
    }
}
