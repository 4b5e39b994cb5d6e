/*
 * Appends log lines as UTF-8 text with CRLF endings to up to two files, a last-log file and an
 * all-log file, either of which is skipped when its path is empty. Each call opens both files in
 * append mode, writes every line to each, disposes the streams and then checks a running byte
 * count for the all-log file against the configured maximum. Opening and writing are retried with
 * short delays, so contention with other writers does not fail a call outright. When the count
 * reaches the maximum, a version helper is called with the backup count and the count restarts
 * from zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Sytazo.IO
{
    class DefaultFileWriter : IFileWriter
    {
        private const int MAX_TRY_COUNT = 10;

        /// <summary>
        /// Running size in bytes of the all-log file: seeded in the constructor, grown for each
        /// line written, reset after a roll.
        /// </summary>
        private long _currentAllLogFileSize = 0;
        public DefaultFileWriter(string lastLogFilePath, string allLogFilePath, long maximumFileSize, int maxSizeRollBackups)
        {
            LastLogFilePath = lastLogFilePath;
            AllLogFilePath = allLogFilePath;
            MaximumFileSize = maximumFileSize;
            MaxSizeRollBackups = maxSizeRollBackups;

            if(!string.IsNullOrEmpty(allLogFilePath) && File.Exists(allLogFilePath))
            {
                // Seeding from the existing length means a file already near the limit rolls after
                // the first append, not after MaximumFileSize new bytes.
                CurrentAllLogFileSize = new System.IO.FileInfo(allLogFilePath).Length;
            }
        }

        private long CurrentAllLogFileSize { get => _currentAllLogFileSize; set => _currentAllLogFileSize = value; }
        public string LastLogFilePath { get; }
        public string AllLogFilePath { get; }
        public long MaximumFileSize { get; }
        public int MaxSizeRollBackups { get; }

        public async Task AppendAllLinesAsync(IEnumerable<string> contentList)
        {
            var streamList = new List<FileStream>(2);

            if (!string.IsNullOrEmpty(LastLogFilePath))
            {
                FileStream? lastStream = await BuildStream(LastLogFilePath).ConfigureAwait(false);
                if (lastStream != null)
                {
                    streamList.Add(lastStream);
                }
            }

            if (!string.IsNullOrEmpty(AllLogFilePath))
            {
                System.IO.FileStream? allStream = await BuildStream(AllLogFilePath).ConfigureAwait(false);
                if (allStream != null)
                {
                    streamList.Add(allStream);
                }
            }

            if (streamList.Count == 0)
            {
                // 如果上面两个文件流都获取不了的话，那直接退出本条日志的写入。
                return;
            }

            foreach (var content in contentList)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(content);

                // The counter grows by content bytes only, once per line, before the writes and
                // whether or not they succeed; the CRLF is not counted.
                CurrentAllLogFileSize += bytes.Length;

                foreach (var stream in streamList)
                {
                    for (int i = 0; i < MAX_TRY_COUNT; i++)
                    {
                        try
                        {
                            await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                            await stream.WriteAsync(LineBreakByteList, 0, LineBreakByteList.Length).ConfigureAwait(false);
                            break; // 成功时跳出，否则重试10次
                        }
                        catch (Exception)
                        {
                            // For i from 0 to 9, i + 10 is at most 19, so Math.Max always gives 50
                            // ms; after ten failed attempts the line is dropped for that stream
                            // and the loop moves on.
                            await System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(Math.Max(50, i + 10))).ConfigureAwait(false); // 延时50毫秒后，确保其它进程释放资源，再进行重试
                        }
                    }
                }
            }

            // 释放资源
            foreach (var item in streamList)
            {
                try
                {
                    item.Dispose();
                }
                catch (Exception)
                { // 防止释放资源出异常，导致终止程序运行
                }
            }

            LimitFileSize();
        }

        private static readonly byte[] _lineBreakByteList = Encoding.UTF8.GetBytes("\r\n");
        private static byte[] LineBreakByteList => _lineBreakByteList;

        /// <summary>
        /// 限制总上限大小，防止日志一直累加
        /// </summary>
        private void LimitFileSize()
        {
            var bigFilePath = AllLogFilePath;

            if (string.IsNullOrEmpty(bigFilePath) || MaximumFileSize <= 0)
                return; // 如果没有大文件路径的话，则退出

            if (CurrentAllLogFileSize < MaximumFileSize)
                return; // 大文件没有超过总文件大小的话，则直接退出，不需要做任何操作

            try
            {
                // If this throws, the counter is not reset, so the next append tries the roll
                // again.
                VersionFileHelper.ControlFileVersion(bigFilePath, MaxSizeRollBackups);

                CurrentAllLogFileSize = 0;
            }
            catch (Exception)
            {
            }
        }

        private static async Task<FileStream?> BuildStream(string filePath)
        {
            for (int i = 0; i < MAX_TRY_COUNT; i++)
            {
                try
                {
                    // Append creates the file if missing and writes at its end; FileShare.Read
                    // admits concurrent readers but not other writers, and a refused open throws
                    // into the retry below.
                    return new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                }
                catch (Exception)
                {
                    await System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(Math.Max(50, i + 10))).ConfigureAwait(false); // 延时50毫秒后，确保其它进程释放资源，再进行重试
                }
            }

            return null;
        }
    }
}
