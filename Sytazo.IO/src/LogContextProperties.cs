/*
 * Presents a string-to-string property collection that holds nothing: reads by name return an
 * empty string, assignments are discarded and enumeration yields no pairs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.IO
{
    /// <summary>
    /// 日志上下文的属性字典
    /// </summary>
    [Obsolete("此类毫无作用，请默默删除")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class LogContextProperties : IEnumerable<KeyValuePair<string, string>>
    {
        /// <summary>
        /// The internal constructor means only this assembly can create instances.
        /// </summary>
        internal LogContextProperties()
        {
        }

        /// <summary>
        /// 获取或设置指定名称的上下文属性。如果属性不存在，则返回空字符串，业务代码可以加入任意个自定义属性，会在日志中输出
        /// </summary>
        /// <param name="name">属性名称</param>
        [Obsolete("此方法毫无作用，请默默删除")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string this[string name] { get => string.Empty; set { } }

        [Obsolete("此方法毫无作用，请默默删除")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            yield break;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator forwards to the generic one, so it is empty as well.
            return GetEnumerator();
        }
    }
}
