using System.Net;
using System.Text;
using System.Text.Json;
using Sytazo.Net.Http;
using Sytazo.Net.Http.HostBackup;
using Sytazo.Net.WebServices.Files.Utils;

namespace Sytazo.Net.WebServices.BlockFile;

/// <summary>
/// Uploads one file in blocks: each block goes to <c>{host}/mkblk/{length}</c> and is answered
/// with a ctx; <c>{host}/mkfile/{size}/key/{urlsafe base64 key}</c> with the ctx list then joins
/// them. Blocks already sent are kept, so calling <see cref="DoBlockFileTransfer"/> again after a
/// failure continues with the next block.
/// </summary>
internal class BlockTaskManager
{
    private readonly string _host;
    private readonly IHttpRequestHostBackupFilter _hostBackupFilter;
    private readonly UploadFileInfo _uploadFileInfo;
    private readonly IProgress<UploadProgress> _uploadProgress;
    private readonly CancellationToken _cancellationToken;
    private readonly List<string> _contexts = new();

    public BlockTaskManager(string host, IHttpRequestHostBackupFilter hostBackupFilter, UploadFileInfo uploadFileInfo,
        IProgress<UploadProgress> uploadProgress, CancellationToken cancellationToken)
    {
        _host = host.TrimEnd('/');
        _hostBackupFilter = hostBackupFilter;
        _uploadFileInfo = uploadFileInfo;
        _uploadProgress = uploadProgress;
        _cancellationToken = cancellationToken;
    }

    /// <summary>上传被取消时引发。</summary>
    public event EventHandler<BlockFileCancelEventArgs> BlockFileCancel;

    public async Task<UploadFileByBlockResponse> DoBlockFileTransfer()
    {
        var blockSize = _uploadFileInfo.BlockSize;
        try
        {
            await using var stream = File.OpenRead(_uploadFileInfo.FilePath);
            var total = stream.Length;
            var buffer = new byte[blockSize];
            for (var offset = (long)_contexts.Count * blockSize; offset < total; offset += blockSize)
            {
                _cancellationToken.ThrowIfCancellationRequested();
                var length = (int)Math.Min(blockSize, total - offset);
                stream.Position = offset;
                await stream.ReadExactlyAsync(buffer.AsMemory(0, length), _cancellationToken).ConfigureAwait(false);
                var block = await SendAsync($"{_host}/mkblk/{length}", buffer, length).ConfigureAwait(false);
                if (block.Exception is not null)
                {
                    return new UploadFileByBlockResponse { Error = block.Exception };
                }
                _contexts.Add(JsonDocument.Parse(block.Html!).RootElement.GetProperty("ctx").GetString()!);
                _uploadProgress?.Report(new UploadProgress(offset + length, total));
            }

            _cancellationToken.ThrowIfCancellationRequested();
            var key = Convert.ToBase64String(Encoding.UTF8.GetBytes(_uploadFileInfo.Key)).Replace('+', '-').Replace('/', '_');
            var contexts = Encoding.UTF8.GetBytes(string.Join(",", _contexts));
            var file = await SendAsync($"{_host}/mkfile/{total}/key/{key}", contexts, contexts.Length).ConfigureAwait(false);
            if (file.Exception is not null)
            {
                return new UploadFileByBlockResponse { Error = file.Exception };
            }
            var response = JsonSerializer.Deserialize<UploadFileByBlockResponse>(file.Html!)!;
            response.StatusCode = HttpStatusCode.OK;
            response.Html = file.Html;
            return response;
        }
        catch (OperationCanceledException exception)
        {
            BlockFileCancel?.Invoke(this, new BlockFileCancelEventArgs(SecurityUtility.GetMd5HashFromFile(_uploadFileInfo.FilePath)));
            return new UploadFileByBlockResponse { Error = exception };
        }
        catch (Exception exception) when (exception is IOException or JsonException or KeyNotFoundException)
        {
            return new UploadFileByBlockResponse { Error = exception };
        }
    }

    private Task<HttpWebResponseWrapper> SendAsync(string url, byte[] data, int length) =>
        HttpHostBackupUtils.ActionByHostBackup(_hostBackupFilter,
            (requestUrl, host, originHost) => PostAsync(requestUrl, originHost, data, length),
            url, requestMethod: HttpMethod.Post.Method);

    private async Task<HttpWebResponseWrapper> PostAsync(string url, string originHost, byte[] data, int length)
    {
        HttpWebResponse? response = null;
        try
        {
            HttpsUtility.SetSecurity(url);
            var request = WebRequest.CreateHttp(url);
            request.Method = HttpMethod.Post.Method;
            request.ContentType = "application/octet-stream";
            request.Headers[HttpRequestHeader.Authorization] = "UpToken " + _uploadFileInfo.UploadToken;
            if (!string.IsNullOrWhiteSpace(originHost))
            {
                request.Host = originHost;
            }
            await using (var body = await request.GetRequestStreamAsync().ConfigureAwait(false))
            {
                await body.WriteAsync(data.AsMemory(0, length), _cancellationToken).ConfigureAwait(false);
            }
            response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false);
            using var reader = new StreamReader(response.GetResponseStream());
            return new HttpWebResponseWrapper(response, await reader.ReadToEndAsync(_cancellationToken).ConfigureAwait(false));
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            return new HttpWebResponseWrapper(response, exception);
        }
        finally
        {
            response?.Close();
        }
    }
}
