/*
 * Wraps one text string as a document char. Equality and hashing follow that string. Clone returns
 * the same instance, since the wrapped string cannot be reassigned.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    using System;
    using Sytazo.Diagnostics.Annotations;

    /// <summary>
    /// 字符类
    /// </summary>
    public class TextChar :
        IEquatable<string>,
        ICharObject,
        ICloneable
    {
        public TextChar([NotNull] string textCharObject)
        {
            TextCharObject = textCharObject;
        }

        internal string TextCharObject { get; }

        #region 重写Equals方法
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            TextChar charLeft = obj as TextChar;
            // True only for another TextChar with an equal string; passing a bare string here
            // gives false, unlike Equals(string).
            return charLeft != null && this.Equals(charLeft.TextCharObject);
        }

        /// <summary>
        /// 生成一个作为特定类型的哈希函数的哈希代码
        /// </summary>
        public override int GetHashCode()
        {
            // A null string hashes to 0.
            if (TextCharObject == null)
            {
                return 0;
            }

            return TextCharObject.GetHashCode();
        }
        #endregion

        /// <summary>
        /// 创建当前实例的一个浅表副本，返回自身
        /// </summary>
        /// <returns>当前实例的副本</returns>
        public object Clone()
        {
            return this;
        }

        #region 实现IEquatable接口 
        /// <summary>
        /// 比较该实例与指定值是否相等
        /// </summary>
        public bool Equals(string str) => TextCharObject.Equals(str);

        /// <summary>
        /// 获取字符的文本
        /// </summary>
        public string ToText() => TextCharObject;
        #endregion
    }
}
