/*
 * Adapts a caller-supplied function into an ILogValuesFormatter: the constructor stores the
 * delegate, and each Format call passes the context to it and returns its string unchanged.
 */
using System;

namespace Sytazo.IO
{
    /// <summary>
    /// 委托日志格式化器
    /// </summary>
    public class DelegateLogValuesFormatter : ILogValuesFormatter
    {
        private readonly Func<LogValueContext, string> _formatter;

        /// <summary>
        /// 通过委托，构建一个日志格式化器
        /// </summary>
        /// <param name="formatter"></param>
        public DelegateLogValuesFormatter(Func<LogValueContext, string> formatter)
        {
            // A null delegate is accepted here and only throws once Format invokes it.
            _formatter = formatter;
        }

        /// <summary>
        /// 返回格式化好的日志字符串
        /// </summary>
        public string Format(in LogValueContext context)
        {
            return Formatter.Invoke(context);
        }

        private Func<LogValueContext, string> Formatter => _formatter;
    }
}
