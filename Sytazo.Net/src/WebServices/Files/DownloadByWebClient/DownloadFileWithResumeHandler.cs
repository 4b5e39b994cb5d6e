/*
 * Downloads a list of entries one after another into their target paths, reports progress for the
 * whole batch, and returns an AsyncCompletedEventArgs with the first error or cancellation it
 * meets. When resume is on, leftover pieces in the target folder are found by file-name pattern.
 * If their MD5 already matches, they are moved into place and the download is skipped. Otherwise a
 * WebClientForResume downloads into a unique .tmp file. A ManualResetEvent lets the waiting task
 * block until the client's completed or cancelled callback fires. Finished downloads are spliced
 * when resuming, then hash-checked and copied over the target.
 */
#region

using System.ComponentModel;
using System.Text.RegularExpressions;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices.Files.Utils;

#endregion

namespace Sytazo.Net.WebServices.Files.DownloadByWebClient;

internal class DownloadFileWithResumeHandler
{
    [Obsolete]
    public static async Task<AsyncCompletedEventArgs> DownloadFileWithResume(IList<DownloadFileEntry> entries, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool resume)
    {
        // If the sizes sum to zero, progress falls back to the current file's own byte counts.
        var totalSize = entries.Sum(e => e.Size); // 总大小
        // Holds the bytes of earlier entries plus any existing pieces, so progress keeps adding up
        // across entries.
        var finishedSize = 0L; // 已经下载的文件大小
        foreach (var entry in entries)
        {
            // Cancellation is checked here only between entries; the wait below handles
            // cancellation during a download.
            if (cancellationToken.IsCancellationRequested)
                return new AsyncCompletedEventArgs(null, true, null);

            var filePath = entry.FilePath;
            var dir = new DirectoryInfo(filePath).Parent;
            // A null parent, as for a root path, makes the path itself the folder that is searched
            // for pieces.
            if (dir != null && !dir.Exists) // 当目标文件夹不存在的时候创建新文件夹，存在时则不创建。
                Directory.CreateDirectory(dir.FullName);
            else if (dir == null) 
                dir = new DirectoryInfo(filePath);

            // A new GUID on each attempt keeps an earlier piece from being overwritten; for
            // example, "a.zip" becomes "a.zip<guid>.tmp".
            var tempPath = filePath + Guid.NewGuid() + ".tmp"; //临时文件
            var pattern = CommonFileHelper.GetFileNamePattern(filePath);
            long fileSize = 0;
            if (resume)
            {
                var patternFileInternal = dir.GetFiles().Where(x => Regex.IsMatch(x.Name, pattern));
                if (patternFileInternal.Any())
                {
                    // Several matching pieces are spliced into one file, and a single piece is
                    // used as it is.
                    var patternFile = patternFileInternal.Count() > 1 ? await SpliceFileHelper.SpliceFiles(dir, filePath) : patternFileInternal.ElementAt(0).FullName;

                    fileSize = new FileInfo(patternFile).Length;
                    // With Size 1000 and a 400-byte piece, 400 is added here and 600 on
                    // completion, so the file counts once.
                    finishedSize += fileSize;
                    if (SecurityUtility.GetMd5HashFromFile(patternFile) == entry.Hash)
                    {
                        try
                        {
                            File.Copy(patternFile, filePath, true);
                            File.Delete(patternFile);
                            continue;
                        }
                        catch (Exception e)
                        {
                            // A failed copy or delete ends the whole batch with that error.
                            return new AsyncCompletedEventArgs(e, false, null);
                        }
                    }
                }
            }

            var client = new WebClientForResume(fileSize);
            var manualResetEvent = new ManualResetEvent(true);
            try
            {
                var completedEventArgs = await Task.Run(async () =>
                {
                    AsyncCompletedEventArgs result = null;
                    client.DownloadProgressChanged += async (s, e) =>
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            // When cancelled during progress, the client is stopped and the event
                            // is set after a pause, which releases the wait.
                            client.CancelAsync();
                            client.Dispose();
                            await Task.Delay(1000);
                            manualResetEvent?.Set();
                        }
                        else
                            progress.Report(totalSize != 0 ? new DownloadProgress(e.BytesReceived + finishedSize, totalSize) : new DownloadProgress(e.BytesReceived, e.TotalBytesToReceive));
                    };
                    client.DownloadFileCompleted += (s, e) =>
                    {
                        if (e.Error == null && !e.Cancelled) finishedSize += ((e.UserState as FileEntry)?.Size ?? 0) - fileSize;

                        result = e;
                        manualResetEvent?.Set();
                        client.Dispose();
                    };
                    // The event starts signalled, so it is reset before the download starts;
                    // otherwise the wait would return at once.
                    manualResetEvent.Reset();
                    client.DownloadFileAsync(entry.DownloadUri, tempPath, entry);
                    WaitHandle.WaitAny(new WaitHandle[] { manualResetEvent, cancellationToken.WaitHandle });
                    if (cancellationToken.IsCancellationRequested)
                    {
                        client.CancelAsync();
                        // Waits for the completed handler, so the piece is closed and the handler does
                        // not set the event after it is disposed.
                        manualResetEvent.WaitOne();
                        // With resume on, the partial .tmp file is kept so that the pattern search
                        // can pick it up on the next run.
                        if (!resume) CommonFileHelper.DeleteTempFile(tempPath);
                        return new AsyncCompletedEventArgs(null, true, null);
                    }

                    // A null result means the event was set without the completed callback
                    // running.
                    if (result == null || result.Error != null)
                    {
                        CommonFileHelper.DeleteTempFile(tempPath);
                        return new AsyncCompletedEventArgs(result == null ? new Exception("返回结果为空！") : result.Error, false, null);
                    }

                    try
                    {
                        // When resuming, the new piece is joined with the earlier ones, and the
                        // returned path replaces tempPath.
                        if (resume) tempPath = await SpliceFileHelper.SpliceFiles(dir, filePath);

                        if (File.Exists(tempPath))
                        {
                            // An empty Hash skips the check, and a mismatch still deletes the
                            // temporary file.
                            if (!string.IsNullOrEmpty(entry.Hash) && SecurityUtility.GetMd5HashFromFile(tempPath) != entry.Hash)
                                result = new AsyncCompletedEventArgs(new Exception("file hash does not match."), false, null);
                            else
                                File.Copy(tempPath, filePath, true);

                            File.Delete(tempPath);
                        }
                        else
                        {
                            result = new AsyncCompletedEventArgs(new TimeoutException(), false, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        result = new AsyncCompletedEventArgs(ex, false, null);
                    }

                    return result;
                }, cancellationToken).ConfigureAwait(false);
                // The batch stops at the first failure or cancellation, and a success moves on to
                // the next entry.
                if (completedEventArgs.Error != null || completedEventArgs.Cancelled) return new AsyncCompletedEventArgs(completedEventArgs.Error, completedEventArgs.Cancelled, null);
            }
            catch (Exception ex)
            {
                return new AsyncCompletedEventArgs(ex, false, null);
            }
            finally
            {
                client.Dispose();
                manualResetEvent.Dispose();
                // The handlers capture this variable, so setting it to null makes their later
                // ?.Set() calls do nothing.
                manualResetEvent = null;
            }
        }

        // Every entry was either downloaded or already whole.
        return new AsyncCompletedEventArgs(null, false, null);
    }
}
