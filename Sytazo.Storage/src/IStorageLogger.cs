namespace Sytazo.Storage
{
    public interface IStorageLogger
    {
        /// <summary>
        /// Warnings and Errors gather the exceptions logged during a save or load.
        /// </summary>
        IList<StorageException> WarningExceptions { get; }

        IList<StorageException> Errors { get; }

        /// <summary>
        /// 添加一条普通信息
        /// </summary>
        /// <param name="msg">调试用信息</param>
        void Info(string msg);

        /// <summary>
        /// 添加一条警告
        /// </summary>
        /// <param name="msg"></param>
        void Warning(string msg);
        void Warning(StorageException exception);

        void Error(StorageException exception);

        /// <summary>
        /// 将错误报告输出到txt
        /// </summary>
        /// <param name="reportPath">储存路径，储存类型是文件格式，例如c:/temp/a.txt</param>
        void SaveReport(string reportPath);
    }
}
