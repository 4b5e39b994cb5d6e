/*
 * Downloads a list of entries one after another into Guid-named temp files and puts each finished
 * file in place. It reports progress across the whole list and returns AsyncCompletedEventArgs
 * whose Error or Cancelled reflects the first entry that stops the loop. DownloadFilesAsync runs a
 * new WebClient per entry on a pool thread, blocks on a ManualResetEvent until the completed event
 * or a cancellation seen in the progress event releases it, and checks the MD5 hash itself.
 * DownloadFileListAsync reuses one WebClientForResume, can continue an earlier partial download
 * through SpliceFileHelper, and leaves the final check to CommonFileHelper.FileCheck.
 */
using Sytazo.Net.Http;
using Sytazo.Net.WebServices.Files.Utils;
using System.ComponentModel;
using System.Net;

namespace Sytazo.Net.WebServices.Files.DownloadByWebClient
{
    internal class DownloadFileHandler
    {
        /// <summary>
        /// 已过时，此方法下载文件不能控制断点续传行为，需要使用 <see cref="DownloadFileListAsync"/>
        /// </summary>
        /// <param name="entries"></param>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        [Obsolete]
        public static async Task<AsyncCompletedEventArgs> DownloadFilesAsync(IList<DownloadFileEntry> entries,
            IProgress<DownloadProgress> progress, CancellationToken cancellationToken)
        {
            // If the sizes sum to 0, progress falls back to per-file byte counts. Otherwise
            // progress is cumulative: for example, with sizes 300 and 700 and 200 bytes of the
            // second file received, it reports 500 of 1000.
            long totalSize = entries.Sum(e => e.Size);
            long finishedSize = 0;
            foreach (var entry in entries)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return new AsyncCompletedEventArgs(null, true, null);
                }

                var fileinfo = new FileInfo(entry.FilePath);
                if (fileinfo.Directory is { Exists: false })
                {
                    Directory.CreateDirectory(fileinfo.Directory.FullName);
                }

                string temppath = entry.FilePath + Guid.NewGuid() + ".tmp";
                // If the token is already cancelled when Task.Run is called, the delegate never
                // runs and this await throws instead of returning cancelled args.
                var result = await Task.Run(() =>
                {
                    WebClient client = new WebClient();
                    ManualResetEvent? waitHandler = new ManualResetEvent(true);
                    try
                    {
                        AsyncCompletedEventArgs? e = null;

                        // Setting the event here only wakes the waiting thread. It is the finally
                        // block's CancelAsync that stops the client.
                        client.DownloadProgressChanged += (s, e) =>
                        {
                            if (cancellationToken.IsCancellationRequested)
                            {
                                waitHandler?.Set();
                                return;
                            }

                            progress.Report(totalSize == 0
                                ? new DownloadProgress(e.BytesReceived, e.TotalBytesToReceive)
                                : new DownloadProgress(e.BytesReceived + finishedSize, totalSize));
                        };
                        client.DownloadFileCompleted += (s, evnet) =>
                        {
                            if (evnet.Error is null && !evnet.Cancelled)
                            {
                                // An entry's Size is added only when its user state is a
                                // FileEntry. Otherwise finishedSize stays the same.
                                finishedSize += (evnet.UserState as FileEntry)?.Size ?? 0;
                            }

                            e = evnet;
                            waitHandler?.Set();
                        };
                        // The event is created signalled, so it is reset before the download
                        // starts to make WaitOne block until a handler sets it.
                        waitHandler.Reset();
                        client.DownloadFileAsync(entry.DownloadUri, temppath, entry);
                        waitHandler.WaitOne();
                        if (cancellationToken.IsCancellationRequested)
                        {
                            CommonFileHelper.DeleteTempFile(temppath);
                            return new AsyncCompletedEventArgs(null, true, null);
                        }
                        if (e == null)
                            return new AsyncCompletedEventArgs(new Exception("result can not be null."), false, null);
                        if (e.Error is { })
                        {
                            CommonFileHelper.DeleteTempFile(temppath);
                            return new AsyncCompletedEventArgs(e.Error, false, null);
                        }

                        try
                        {
                            if (File.Exists(temppath))
                            {
                                // An empty Hash skips the MD5 comparison. The temp file is deleted
                                // whether it was copied or rejected.
                                if (!string.IsNullOrEmpty(entry.Hash) &&
                                    SecurityUtility.GetMd5HashFromFile(temppath) != entry.Hash)
                                {
                                    e = new AsyncCompletedEventArgs(new Exception("file hash does not match."), false, null);
                                } else
                                {
                                    File.Copy(temppath, entry.FilePath, true);
                                }
                                File.Delete(temppath);
                            } else
                            {
                                // A temp file that is missing after completion is reported as a
                                // TimeoutException.
                                e = new AsyncCompletedEventArgs(new TimeoutException(), false, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            e = new AsyncCompletedEventArgs(ex, false, null);
                        }

                        return e;
                    }
                    finally
                    {
                        client.CancelAsync();
                        client.Dispose();
#pragma warning disable CS8600, CS8625
                        waitHandler.Dispose();
                        // Nulling the captured variable turns waitHandler?.Set() in the handlers
                        // into a no-op for callbacks that fire after disposal.
                        waitHandler = null;
#pragma warning restore
                    }
                }, cancellationToken).ConfigureAwait(false);
                // The loop stops at the first failed or cancelled entry. Files already put in
                // place stay there.
                if (result.Error != null || result.Cancelled)
                {
                    return new AsyncCompletedEventArgs(result.Error, result.Cancelled, null);
                }
            }

            return new AsyncCompletedEventArgs(null, false, null);
        }

        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="entries">文件列表</param>
        /// <param name="progress">下载进度</param>
        /// <param name="cancellationToken">取消任务</param>
        /// <param name="resume">
        ///         开启续传
        ///         当开启续传时，本地下载文件以下载临时目录为准，文件hash不做实时校验
        ///     </param>
        public static async Task<AsyncCompletedEventArgs> DownloadFileListAsync(IList<DownloadFileEntry> entries,
            IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool resume = false)
        {
            long totalSize = entries.Sum(e => e.Size);
            long finishedSize = 0;
            using WebClientForResume client = new WebClientForResume(0);
            // This starts as a cancelled value and is replaced by each completed event. With an
            // empty list nothing replaces it, so the cancelled value is returned.
            AsyncCompletedEventArgs result = new AsyncCompletedEventArgs(null, true, null);
            client.DownloadProgressChanged += (s, e) =>
            {
                // CancelAsync aborts the current download, so the awaited DownloadFileTaskAsync
                // fails and control reaches the catch below.
                if (cancellationToken.IsCancellationRequested)
                {
                    (s as WebClient)?.CancelAsync();
                    return;
                }
                progress.Report(totalSize == 0
                    ? new DownloadProgress(e.BytesReceived, e.TotalBytesToReceive)
                    : new DownloadProgress(e.BytesReceived + finishedSize, totalSize));
            };
            client.DownloadFileCompleted += (s, e) =>
            {
                result = e;
            };
            foreach (var entry in entries)
            {
                var filePath = entry.FilePath;
                var directoryInfo = CommonFileHelper.GetTempPathDirectory(filePath);
                string temppath = entry.FilePath + Guid.NewGuid() + ".tmp";
                long downloadedSize = 0;
                // Example: a 1000-byte entry with 400 bytes already downloaded adds 400 here and
                // requests from offset 400. After success the remaining 600 is added, so
                // finishedSize grows by exactly the entry size.
                if (resume)
                {
                    //获取已下载文件大小
                    downloadedSize = await SpliceFileHelper.GetDownloadedSize(directoryInfo, filePath).ConfigureAwait(false);
                    finishedSize += downloadedSize;
                    client.SetHeaderRange(downloadedSize);
                }
                try
                {
                    await client.DownloadFileTaskAsync(entry.DownloadUri, temppath).ConfigureAwait(false);
                    if (resume)
                    {
                        temppath = await SpliceFileHelper.SpliceFiles(directoryInfo, filePath).ConfigureAwait(false);
                    }
                    CommonFileHelper.FileCheck(temppath, filePath, entry.Hash);
                }
                catch (Exception ex)
                {
                    // Without resume the temp file is deleted on failure, while with resume the
                    // parts are kept for the next call. Cancelled comes from the last args stored
                    // by the completed handler.
                    if (!resume)
                    {
                        CommonFileHelper.DeleteTempFile(temppath);
                    }
                    return new AsyncCompletedEventArgs(ex, result.Cancelled, null);
                }

                CommonFileHelper.DeleteTempFile(temppath);
                finishedSize += entry.Size - downloadedSize;
            }

            return result;
        }
    }
}
