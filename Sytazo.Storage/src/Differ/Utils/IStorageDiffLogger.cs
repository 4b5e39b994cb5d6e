using System;

namespace Sytazo.Storage.Differ.Utils
{
    /// <summary>
    /// Contract for reporting diff problems; severity rises from Info to Warn to Error, and each
    /// call carries a scope naming where it happened. Info covers unusual but harmless situations,
    /// Warn covers recoverable cases that may still lose data, and Error covers unrecoverable
    /// failures that may cancel operations or corrupt the store.
    /// </summary>
    public interface IStorageDiffLogger
    {
        /// <summary>
        /// 输出普通日志。
        ///     该日志表示出现了某些异步情况，一般不会影响 Storage 的正确运行。
        /// </summary>
        /// <param name="scope"> 日志被发生的范畴。 </param>
        /// <param name="message"> 日志的消息主体。 </param>
        void Info(string scope, string message);

        /// <summary>
        /// 输出警告日志，该类日志指示 Storage 在某些情况下遇到了与本身状态不符的特例，尽管可以继续自动处理，仍有可能导致数据丢失等非预期的情况。
        /// </summary>
        /// <param name="scope"> 日志被发生的范畴。 </param>
        /// <param name="message"> 日志的消息主体。 </param>
        void Warn(string scope, string message);

        /// <summary>
        /// 输出带有异常的警告日志，该类日志指示 Storage 在执行过程中遇到了可恢复的异常，尽管可以继续自动处理，仍有可能导致数据丢失等非预期的情况。
        /// </summary>
        /// <param name="scope"> 日志被发生的范畴。 </param>
        /// <param name="message"> 日志的消息主体。 </param>
        /// <param name="ex"> 导致当前日志被记录的异常实例。 </param>
        void Warn(string scope, string message, Exception ex);

        /// <summary>
        /// 输出错误日志。
        ///     该类日志指示 Storage 在执行过程中遇到了无法恢复的异常，这可能导致某些操作被自动取消或者导致库损坏。
        /// </summary>
        /// <param name="scope"> 日志被发生的范畴。 </param>
        /// <param name="message"> 日志的消息主体。 </param>
        void Error(string scope, string message);

        /// <summary>
        /// 输出带有异常的错误日志。
        ///     该类日志指示 Storage 在执行过程中遇到了无法恢复的异常，这可能导致某些操作被自动取消或者导致库损坏。
        /// </summary>
        /// <param name="scope"> 日志被发生的范畴。 </param>
        /// <param name="message"> 日志的消息主体。 </param>
        /// <param name="ex"> 导致当前日志被记录的异常实例。 </param>
        void Error(string scope, string message, Exception ex);
    }
}
