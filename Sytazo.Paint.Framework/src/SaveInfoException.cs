/*
 * Collects failures that occur while saving, so that a save can continue and report them
 * afterwards. SaveInfoException records which element type failed and, optionally, which property
 * and value. Its text and stack trace lean on the inner exception when one is given.
 * SaveInfoExceptionPackage is a list of such exceptions tied to a Board through a weak table. The
 * GetExceptionCollection overloads find or create the package for a board, or for a slide's parent
 * board, and also make it the static CurrentExceptionPackage. BuildReport turns the collected list
 * into one text block.
 */
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 保存异常消息
    /// </summary>
    public class SaveInfoException : Exception
    {
        readonly Type elementType;
        /// <summary>
        /// Left null by the constructor that takes only an inner exception and an element type,
        /// which leaves the property lines out of ToString.
        /// </summary>
        readonly string propertyName;
        readonly object propertyValue;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="elementType"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        public SaveInfoException(string message, Type elementType, string propertyName, object propertyValue) : base(message)
        {
            this.elementType = elementType;
            this.propertyName = propertyName;
            this.propertyValue = propertyValue;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        /// <param name="elementType"></param>
        public SaveInfoException(string message, Exception innerException, Type elementType) : base(message, innerException)
        {
            this.elementType = elementType;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        /// <param name="elementType"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        public SaveInfoException(string message, Exception innerException, Type elementType, string propertyName, object propertyValue) : base(message, innerException)
        {
            this.elementType = elementType;
            this.propertyName = propertyName;
            this.propertyValue = propertyValue;
        }

        /// <summary>
        /// Slide元素类型
        /// </summary>
        public Type ElementType => elementType;
        /// <summary>
        /// 属性名称
        /// </summary>
        public string PropertyName => propertyName;
        /// <summary>
        /// 属性值
        /// </summary>
        public object PropertyValue => propertyValue;

        /// <summary>
        /// StackTrace
        /// </summary>
        public override string StackTrace => InnerException == null ? base.StackTrace : InnerException.StackTrace;

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine(Message);
            builder.AppendLine("ElementType:" + elementType.FullName);
            // The value line is written only together with a name, so a value given with an empty
            // name is not shown.
            if (!string.IsNullOrEmpty(propertyName))
            {
                builder.AppendLine("Property:" + propertyName);
                builder.AppendLine(string.Format("PropertyValue:{0}", propertyValue));
            }

            if (InnerException != null)
                builder.AppendLine(string.Format("InnerException:{0}", InnerException));

            return builder.ToString();
        }
    }

    /// <summary>
    /// 保存异常到包裹中
    /// </summary>
    public class SaveInfoExceptionPackage
    {
        /// <summary>
        /// One lock shared by both lookups and the registering constructor, so finding a board's
        /// package and replacing it do not interleave.
        /// </summary>
        static readonly object lockObj = new object();

        /// <summary>
        /// 这个静态属性无法正确的表示：正在处理的Board对象对应的异常包裹。
        /// 以前的处理方法都是来自当前的Board对象，但是现在有Slide需要处理，
        /// 此时，不再user.SelectedBoard对象来获取，而是从Slide对象获取
        /// </summary>
        static SaveInfoExceptionPackage currentExceptionPackage;
        public static SaveInfoExceptionPackage CurrentExceptionPackage
        {
            // Falls back to a package registered for no board, created on first read and kept
            // until a lookup replaces it.
            get { return currentExceptionPackage ?? (currentExceptionPackage = new SaveInfoExceptionPackage()); }
            private set { currentExceptionPackage = value; }
        }

        public static SaveInfoExceptionPackage GetExceptionCollection([NotNull]Slide slide)
        {
            lock (lockObj)
            {
                // The board that lists the slide is its logical parent, so a slide that has moved
                // finds the package of the board that holds it now, when that board is registered.
                if (slide.Parent is Board board && collectionDictionary.TryGetValue(board, out var package))
                {
                    CurrentExceptionPackage = package;
                    return CurrentExceptionPackage;
                }
                else if (slide.Parent is Board parent)
                {
                    // The constructor registers the new package for this board, so the next lookup
                    // through the same board finds it.
                    CurrentExceptionPackage = new SaveInfoExceptionPackage(parent);
                    return CurrentExceptionPackage;
                }
                else
                {
                    // A slide with no Board parent gets a fresh package on each call. That package
                    // is in no table and is reachable only as the current package.
                    CurrentExceptionPackage = new SaveInfoExceptionPackage();
                    return CurrentExceptionPackage;
                }
            }
        }

        public static SaveInfoExceptionPackage GetExceptionCollection([NotNull]Board board)
        {
            lock (lockObj)
            {
                // Same find-or-create as for a slide, starting from the board itself; the result
                // also becomes the current package.
                CurrentExceptionPackage = collectionDictionary.TryGetValue(board, out var package)
                                              ? package
                                              : new SaveInfoExceptionPackage(board);

                return CurrentExceptionPackage;
            }
        }

        /// <summary>
        /// 当前保存操作发生的异常列表
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<Exception> Exceptions { get { return exceptions; } }

        readonly System.Collections.Generic.List<Exception> exceptions = new System.Collections.Generic.List<Exception>();

        /// <summary>
        /// Lookups go by the board's reference identity, not by any equality the Board type
        /// defines.
        /// </summary>
        readonly static System.Runtime.CompilerServices.ConditionalWeakTable<Board, SaveInfoExceptionPackage> collectionDictionary = new System.Runtime.CompilerServices.ConditionalWeakTable<Board, SaveInfoExceptionPackage>();

        /// <summary>
        /// 实例化Board对应的异常包裹
        /// </summary>
        /// <param name="board"></param>
        public SaveInfoExceptionPackage([NotNull]Board board)
        {
            lock (lockObj)
            {
                // The last package built for a board wins. The table holds each board weakly, so a
                // closed board and its package are released.
                collectionDictionary.Remove(board);
                // Remove comes first because ConditionalWeakTable.Add throws when the key is
                // already present.
                collectionDictionary.Add(board, this);
            }
        }

        private SaveInfoExceptionPackage()
        {
        }

        /// <summary>
        /// 添加异常到当前列表
        /// </summary>
        /// <param name="ex"></param>
        public void Add(Exception ex)
        {
            // A null is dropped in normal runs. Only a debug build with a debugger attached stops
            // and throws, so outside that case a null never reaches the list.
            if (ex == null)
            {
                if (DebuggingProperties.IsDebug && Debugger.IsAttached)
                {
                    Debugger.Break();
                    throw new ArgumentNullException("传入异常收集器的异常是空，仅调试下抛出", nameof(ex));
                }
                else
                {
                    return;
                }
            }
            exceptions.Add(ex);
        }

        /// <summary>
        /// 添加一批异常到当前列表
        /// </summary>
        /// <param name="ex"></param>
        public void AddRange(System.Collections.Generic.IList<Exception> ex)
        {
            if (ex == null)
            {
                //出现添加一批异常的时候出现这个情况，不要中断整个程序，直接返回就是了
                if (Debugger.IsAttached)
                    Debugger.Break();
                // Unlike Add, a null batch never throws, even under a debugger.
                return;
            }
            exceptions.AddRange(ex);
        }

        public void Clear()
        {
            // Empties this package only; its registration for the board stays, so the same object
            // keeps collecting.
            exceptions.Clear();
        }

        /// <summary>
        /// 包裹中存在异常
        /// </summary>
        /// <returns></returns>
        public bool HasException()
        {
            return Exceptions.Count > 0;
        }

        /// <summary>
        /// 生成一份报告
        /// </summary>
        /// <returns></returns>
        public string BuildReport()
        {
            StringBuilder builder = new StringBuilder();

            // SaveInfoExceptions are listed first, then the rest, each block opened by a "===="
            // line; within each group the order is the order of adding.
            var sips = Exceptions.OfType<SaveInfoException>().ToList();
            foreach (var exception in sips)
            {
                builder.AppendLine("====");
                builder.AppendLine(exception.ToString());
            }

            // Except yields distinct items, so an exception object added twice among the others
            // appears once, while a repeated SaveInfoException appears each time.
            var exs = Exceptions.Except(sips).ToList();
            foreach (var exception in exs)
            {
                builder.AppendLine("====");
                builder.AppendLine(exception.ToString());
            }

            return builder.ToString();
        }
    }
}
