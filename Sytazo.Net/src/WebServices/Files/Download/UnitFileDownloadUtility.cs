/*
 * Downloads one URL with HttpWebRequest into a local file and reports the outcome as an
 * HttpWebResponseWrapper that holds the response plus either an empty string or an exception. The
 * first DownloadFile writes straight to the target path. The second builds a Range request through
 * HttpWebRequestInit and hands the response to ProcessResponse, which writes into filePath +
 * ".tmp", reports progress and then copies the finished .tmp over the target. Both overloads copy
 * cookies from a fresh per-request CookieContainer into the response before reading the body.
 * UnitFileDownloadUtilityProxy runs either overload through
 * HttpHostBackupUtils.ActionByHostBackup, which supplies the URL, host and origin host for each
 * call.
 */
using Sytazo.Net.Exceptions;
using Sytazo.Net.Http;
using Sytazo.Net.Http.HostBackup;
using Sytazo.Net.WebServices.Files.Utils;
using System.Net;

namespace Sytazo.Net.WebServices.Files.Download
{
    internal static class UnitFileDownloadUtility
    {
        /// <summary>
        /// Writes directly to filePath. Request and file I/O failures come back inside the wrapper
        /// instead of being thrown.
        /// </summary>
        public static async Task<HttpWebResponseWrapper> DownloadFile(string url, string host, string originHost,
            string filePath, HttpRequest originRequest, int timeOut = 30000)
        {
            HttpWebRequest? request = null;
            HttpWebResponse? response = null;
            try
            {
                CookieContainer cookieContainer = new CookieContainer();
                HttpsUtility.SetSecurity(url);
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Headers = new WebHeaderCollection();
                request.ServicePoint.Expect100Continue = false;
                request.AllowAutoRedirect = true;
                request.Timeout = timeOut;
                request.ReadWriteTimeout = timeOut;
                request.Method = HttpMethod.Get.Method;
                request.CookieContainer = cookieContainer;
                // A non-blank originHost replaces the Host header, while the connection still goes
                // to the host in url.
                if (!string.IsNullOrWhiteSpace(originHost))
                {
                    request.Host = originHost;
                }

                if (!string.IsNullOrWhiteSpace(originRequest.Referer))
                {
                    request.Referer = originRequest.Referer;
                }
                if (originRequest.HeaderCollection != null)
                {
                    request.Headers.Add(originRequest.HeaderCollection);
                }

                var responseAsync = await request.GetResponseAsync().ConfigureAwait(false);
                response = (HttpWebResponse)responseAsync;
                // 尝试增加客户端Cookies至响应Cookies中
                if (response.Cookies == null)
                {
                    response.Cookies = new CookieCollection();
                }

                // The container starts empty, so it holds only cookies the server set during this
                // exchange that match the original request URI. They are added so the caller sees
                // them through the wrapper's response.
                foreach (Cookie cookie in request.CookieContainer.GetCookies(request.RequestUri))
                {
                    response.Cookies.Add(cookie);
                }

                var fileSize = response.ContentLength;

                var html = string.Empty;
                using (var stream = response.GetResponseStream())
                {
                    // With a null stream nothing is written, and the method still returns the
                    // success wrapper.
                    if (stream != null)
                    {
                        // 创建本地文件写入流
                        var buffer = new byte[4096];

                        // A path with no parent yields an error wrapper before any file is
                        // created.
                        var parent = Directory.GetParent(filePath);
                        if (parent == null)
                        {
                            return new HttpWebResponseWrapper(response,
                                new DirectoryNotFoundException("download path directory is null"));
                        }

                        var dirname = parent.FullName;
                        if (!Directory.Exists(dirname))
                        {
                            Directory.CreateDirectory(dirname);
                        }

                        using FileStream writer = new FileStream(filePath, FileMode.Create);

                        long receiveSize = 0;
                        int size;
                        while ((size = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                        {
                            writer.Write(buffer, 0, size);
                            receiveSize += size;
                        }

                        // Example: Content-Length is 1000 but the stream ends at 998 bytes. The
                        // error wrapper is returned and the 998-byte file stays at filePath,
                        // because FileMode.Create already truncated any earlier file.
                        if (fileSize != -1 && fileSize != receiveSize)
                        {
                            return new HttpWebResponseWrapper(response,
                                new FileNotConsistentException("File Not Consistent"));
                        }
                    }
                }

                return new HttpWebResponseWrapper(response, html);
            }
            catch (Exception e)
            {
                return new HttpWebResponseWrapper(response, e);
            }
            finally
            {
                // The finally block runs after the wrapper is built, so the response inside it is
                // already closed when the caller receives it.
                request?.Abort();
                response?.Close();
            }
        }

        /// <summary>
        /// This is the resumable variant. rangeFrom is the byte offset already held in filePath +
        /// ".tmp". Cancellation surfaces as an OperationCanceledException, which the catch below
        /// places in the wrapper, and the .tmp is left for a later resume.
        /// </summary>
        public static async Task<HttpWebResponseWrapper> DownloadFile(string url, string host, string originHost,
            string filePath,
            long rangeFrom, IProgress<DownloadProgress> downloadProgress, CancellationToken cancellationToken,
            HttpRequest originRequest,
            int timeOut = 30000)
        {
            HttpWebRequest? request = null;
            HttpWebResponse? response = null;
            try
            {
                request = HttpWebRequestInit(url, rangeFrom, timeOut);
                if (!string.IsNullOrWhiteSpace(originHost))
                {
                    request.Host = originHost;
                }

                if (!string.IsNullOrWhiteSpace(originRequest.Referer))
                {
                    request.Referer = originRequest.Referer;
                }

                if (originRequest.HeaderCollection != null)
                {
                    request.Headers.Add(originRequest.HeaderCollection);
                }

                var responseAsync = await request.GetResponseAsync().ConfigureAwait(false);
                response = (HttpWebResponse)responseAsync;
                // 尝试增加客户端Cookies至响应Cookies中
                if (response.Cookies == null)
                {
                    response.Cookies = new CookieCollection();
                }

                foreach (Cookie cookie in request.CookieContainer.GetCookies(request.RequestUri))
                {
                    response.Cookies.Add(cookie);
                }

                // ProcessResponse runs synchronously inside the try, so its exceptions are wrapped
                // here, including cancellation and file errors, and the finally still closes the
                // response.
                return ProcessResponse(response, filePath, rangeFrom, downloadProgress, cancellationToken);
            }
            catch (Exception e)
            {
                return new HttpWebResponseWrapper(response, e);
            }
            finally
            {
                request?.Abort();
                response?.Close();
            }
        }

        /// <summary>
        /// Builds a GET with a fresh CookieContainer. AddRange(range) sends "Range: bytes=range-",
        /// so a value of 0 still asks for the whole body as a range.
        /// </summary>
        private static HttpWebRequest HttpWebRequestInit(string url, long range, int timeOut)
        {
            var cookieContainer = new CookieContainer();
            HttpsUtility.SetSecurity(url);
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AddRange(range);
            request.ServicePoint.Expect100Continue = false;
            request.AllowAutoRedirect = true;
            request.Timeout = timeOut;
            request.ReadWriteTimeout = timeOut;
            request.Method = HttpMethod.Get.Method;
            request.CookieContainer = cookieContainer;
            return request;
        }

        /// <summary>
        /// Streams the body into the .tmp. Unless an error wrapper is returned first, it then
        /// replaces filePath with the .tmp and deletes the .tmp.
        /// </summary>
        private static HttpWebResponseWrapper ProcessResponse(HttpWebResponse response, string filePath,
            long rangeFrom,
            IProgress<DownloadProgress> downloadProgress, CancellationToken cancellationToken)
        {
            // The .tmp name is fixed for each target, so repeated calls for the same filePath
            // continue in the same file.
            var tempPath = filePath + ".tmp";
            // A server that ignores the range sends the whole file, which then starts the .tmp.
            if (response.StatusCode != HttpStatusCode.PartialContent)
            {
                rangeFrom = 0;
            }
            // The expected total is the remaining length plus the resume offset, e.g. 600 returned
            // after a 400 offset gives 1000; with no length this stays -1.
            var fileSize = response.ContentLength == -1 ? -1 : response.ContentLength + rangeFrom;
            var html = string.Empty;
            using (var stream = response.GetResponseStream())
            {
                if (stream != null)
                {
                    var buffer = new byte[4096];

                    var parent = Directory.GetParent(tempPath);
                    if (parent == null)
                    {
                        return new HttpWebResponseWrapper(response,
                            new DirectoryNotFoundException("download path directory is null"));
                    }

                    var dirname = parent.FullName;
                    if (!Directory.Exists(dirname))
                    {
                        Directory.CreateDirectory(dirname);
                    }

                    // The .tmp keeps its first rangeFrom bytes and new bytes are written after
                    // them, while progress counts start at rangeFrom.
                    using (var writer = new FileStream(tempPath, FileMode.OpenOrCreate))
                    {
                        // SetLength(rangeFrom) drops any bytes past the offset and pads with zeros
                        // if the .tmp is shorter, so rangeFrom should not exceed the .tmp's
                        // current length.
                        writer.SetLength(rangeFrom);
                        writer.Position = rangeFrom;
                        long downloaded = rangeFrom;
                        int bytesRead;
                        var eventArgs = new DownloadProgress(downloaded, fileSize);
                        while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            // Cancellation is checked after each read and before the write, so a
                            // cancelled download keeps the earlier chunks in the .tmp. The
                            // exception propagates to DownloadFile's catch.
                            cancellationToken.ThrowIfCancellationRequested();
                            writer.Write(buffer, 0, bytesRead);
                            downloaded += bytesRead;
                            eventArgs.CurrentProgress = downloaded;
                            downloadProgress.Report(eventArgs);
                        }

                        // Example: 400 bytes resumed plus 600 announced gives a fileSize of 1000.
                        // If the stream stops at 950, the error wrapper is returned and the .tmp
                        // keeps its 950 bytes for another attempt.
                        if (fileSize != -1 && fileSize != downloaded)
                        {
                            try
                            {
                                // Throwing and catching gives the exception a stack trace before
                                // it goes into the wrapper.
                                throw new FileNotConsistentException("File Not Consistent");
                            }
                            catch (FileNotConsistentException e)
                            {
                                return new HttpWebResponseWrapper(response, e);
                            }
                        }
                    }
                }
            }

            // Copying with overwrite and then deleting means an existing filePath is replaced only
            // after the whole body is on disk.
            File.Copy(tempPath, filePath, true);
            File.Delete(tempPath);
            return new HttpWebResponseWrapper(response, html);
        }
    }

    internal class UnitFileDownloadUtilityProxy
    {
        private readonly IHttpRequestHostBackupFilter _hostBackupFilter;

        public UnitFileDownloadUtilityProxy(IHttpRequestHostBackupFilter hostBackupFilter)
        {
            _hostBackupFilter = hostBackupFilter;
        }

        public Task<HttpWebResponseWrapper> DownloadFile(HttpRequest request, string url,
            string filePath, int timeOut = 30000
        )
        {
            // The lambda receives requestUrl, host and originHost from ActionByHostBackup, and it
            // captures filePath, the original request and the timeout.
            return HttpHostBackupUtils.ActionByHostBackup(_hostBackupFilter,
                (requestUrl, host, originHost) =>
                    UnitFileDownloadUtility.DownloadFile(requestUrl, host, originHost, filePath, request, timeOut),
                url, requestMethod: HttpMethod.Get.Method
            );
        }

        public Task<HttpWebResponseWrapper> DownloadFile(HttpRequest request, string url, string filePath,
            long rangeFrom, IProgress<DownloadProgress> downloadProgress, CancellationToken cancellationToken,
            int timeOut = 30000)
        {
            return HttpHostBackupUtils.ActionByHostBackup(_hostBackupFilter,
                (requestUrl, host, originHost) => UnitFileDownloadUtility.DownloadFile(requestUrl, host, originHost,
                    filePath, rangeFrom, downloadProgress, cancellationToken, request, timeOut),
                url, requestMethod: HttpMethod.Get.Method
            );
        }
    }
}
