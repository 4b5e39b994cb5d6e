/*
 * Keeps one BlockTaskManager per upload task id in a concurrent dictionary, so a repeated call for
 * an unfinished task runs the same manager again instead of starting another. A manager is removed
 * when its transfer succeeds or when it raises BlockFileCancel.
 */
using Sytazo.Net.Http;
using Sytazo.Net.Http.HostBackup;
using Sytazo.Net.WebServices.BlockFile;
using System.Collections.Concurrent;

namespace Sytazo.Net.WebServices.Files.Upload
{
    internal class UploadFileBlockHandler
    {
        private readonly IHttpRequestHostBackupFilter _requestHostBackupFilter;

        private string Host { get; }

        public UploadFileBlockHandler(string host, IHttpRequestHostBackupFilter requestHostBackupFilter)
        {
            _requestHostBackupFilter = requestHostBackupFilter;
            Host = host;
        }

        private readonly ConcurrentDictionary<string, BlockTaskManager> _blockTaskManagers =
            new ConcurrentDictionary<string, BlockTaskManager>();

        /// <summary>
        /// 上传文件分块任务
        /// 不支持重复上传
        /// 当文件重复上传时，会返回一个空的UploadFileByBlockResponse
        /// </summary>
        public async Task<UploadFileByBlockResponse> UploadFileBlockAsync(UploadFileInfo uploadFileInfo,
            IProgress<UploadProgress> uploadProgress, CancellationToken cancellationToken, string fileKey = "file")
        {
            BlockTaskManager? blockTaskManager = null;
            UploadFileByBlockResponse response = new UploadFileByBlockResponse();
            var taskId = uploadFileInfo.TaskId;
            // The lookup and read happen in one atomic step, so a concurrent TryRemove cannot
            // make the read fail.
            if (_blockTaskManagers.TryGetValue(taskId, out var existingManager))
            {
                // A reused manager keeps the progress sink and token of the call that created it.
                // Those passed later are ignored.
                blockTaskManager = existingManager;
            }
            else
            {
                blockTaskManager = new BlockTaskManager(Host, _requestHostBackupFilter, uploadFileInfo,
                    uploadProgress, cancellationToken);
                // TryAdd fails when another call added the same task id after the lookup. That
                // call owns the upload, and this one returns an empty response.
                if (!_blockTaskManagers.TryAdd(taskId, blockTaskManager))
                {
                    return response; /*Not Support*/
                }

                blockTaskManager.BlockFileCancel += (sender, args) =>
                {
                    // Removal is keyed by the event's FileHash, so the entry is cleared only when
                    // that hash equals the task id.
                    _blockTaskManagers.TryRemove(args.FileHash, out _);
                };
            }

            var uploadResponse = await blockTaskManager.DoBlockFileTransfer().ConfigureAwait(false);
            if (uploadResponse.Success)
            {
                // If the entry was already removed, an empty response is returned although the
                // transfer succeeded. A failed transfer keeps its manager for a later call.
                if (!_blockTaskManagers.TryRemove(taskId, out _))
                {
                    return response; /*Not Support*/
                }
            }

            return uploadResponse;
        }
    }
}
