/*
 * A document character item that can turn itself into text, compare with a string and clone
 * itself.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public interface ICharObject : IEquatable<string>, ICloneable
    {
        /// <summary>
        /// 转换成文本
        /// </summary>
        string ToText();
    }
}
