using System;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 文档的字符特性
    /// </summary>
    public interface ICharFeature : ICharObject, IEquatable<string>, ICloneable
    {
        /// <summary>
        /// 获取或设置一个值
        /// 是否启用此特性的命中测试
        /// </summary>
        bool HitTestEnable { get; }
    }
}
