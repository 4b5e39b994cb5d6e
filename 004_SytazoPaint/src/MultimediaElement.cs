/*
 * Element with a Source URI, plus a list of source interpreters shared by every instance. A Source
 * is resolved by the first registered interpreter whose IsMatch accepts it, in registration order.
 * The synchronous and asynchronous paths return different results when no interpreter matches.
 * Setting Source calls OnSourceChanged for subclasses, and CheckSource lets them validate the
 * source before use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Sytazo.IO;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示一个拥有多媒体文件的元素类型。
    /// </summary>
    public class MultimediaElement : Element
    {
        /// <summary>
        ///     将指定的 Source 解析器添加到解析器列表中。
        /// </summary>
        /// <param name="interpreter">要添加到解析器列表中的 Source 解析器。</param>
        /// <exception cref="ArgumentNullException">指定的解析器为 null。</exception>
        public static void AddSourceInterpreter(ISourceInterpreter interpreter)
        {
            if (interpreter == null)
            {
                throw new ArgumentNullException("Source解析器不允许为null。");
            }
            // Registration locks the list because it is static and shared by every instance.
            lock (Interpreters)
            {
                Interpreters.Add(interpreter);
            }
        }

        /// <summary>
        ///     解析给定的 Source 值。
        /// </summary>
        /// <returns>返回的新的有效的 Source 值，如果无法找到合适的解析器，返回 null。</returns>
        protected Uri ParseSource(Uri source)
        {
            if (null == source)
            {
                return null;
            }
            // With no matching interpreter the result is null, unlike ParseSourceAsync, which
            // falls back to the original URI.
            var interpreter = Interpreters?.FirstOrDefault(item => item.IsMatch(source));
            return interpreter?.ParseSource(source);
        }


        /// <summary>
        ///     异步解析给定的 Source 值。
        /// </summary>
        /// <param name="source">需要解析的 Source 值。</param>
        /// <returns>解析后的 Source 值；如果无法找到合适的解析器，返回原 Source 值。</returns>
        protected internal static Task<Uri> ParseSourceAsync(Uri source)
        {
            if (null == source)
            {
                // A null source yields a completed task holding null rather than a null task.
                return Task.FromResult<Uri>(null);
            }
            var interpreter = Interpreters?.FirstOrDefault(item => item.IsMatch(source));
            return interpreter != null ? interpreter.ParseSourceAsync(source) : Task.FromResult(source);
        }


        /// <summary>
        /// 当 Source 属性发生变化时时调用。
        /// </summary>
        protected virtual void OnSourceChanged()
        {
        }

        /// <summary>
        /// 检查 Source 是否能满足大部分 MultimediaElement 的要求。
        /// <para>
        /// 如果 Source 不满足要求，会抛出相对应的异常。
        /// </para>
        /// </summary>
        protected void CheckSource()
        {
            if (Source == null)
            {
                throw new NullReferenceException(GetType().Name + " source is null.");
            }
            // Only file URIs are checked on disk; other schemes pass once Source is not null.
            if (Source.IsFile && !File.Exists(Source.LocalPath))
            {
                throw new FileNotFoundException(GetType().Name + " source file is not exists.");
            }
        }

        #region 预处理器

        /// <summary>
        /// The first match in insertion order wins, so interpreters added earlier take priority.
        /// </summary>
        private static readonly List<ISourceInterpreter> Interpreters = new List<ISourceInterpreter>();

        #endregion

        #region 其他

        private Uri _source;

        #endregion

        #region 公共属性和方法

        /// <summary>
        ///     原始文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        ///     取得或设置多媒体文件的路径（绝对路径或者相对路径）。
        /// </summary>
        public virtual Uri Source
        {
            get { return _source; }
            set
            {
                // Setting an equal URI does nothing, so OnSourceChanged runs only on a real
                // change.
                if (Equals(value, _source))
                {
                    return;
                }
                _source = value;
                OnSourceChanged();
            }
        }

        #endregion
    }
}
