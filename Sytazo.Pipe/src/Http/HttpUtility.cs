/*
 * Sends HTTP requests through HttpWebRequest and returns the response body decoded as UTF-8, or
 * streams files up to and down from a server. Every public method builds its request in
 * CreateRequest, which sets both the connection timeout and the stream read/write timeout. It may
 * then write a body, and reads the answer through GetResponse, which turns a timed-out
 * WebException into TimeoutException. Uploads and downloads move bytes through Copy with a fixed
 * buffer and a progress callback, and they use the fixed RequestTimeOut rather than a caller's
 * timeout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Sytazo.Pipe.Http
{
    /// <summary>
    /// HttpWebRequest 上的请求方法。超时抛出 TimeoutException，其余网络错误抛出 WebException，
    /// 非法地址抛出 UriFormatException，供 HttpPipe 转为 ErrorCode
    /// </summary>
    public static class HttpUtility
    {
        /// <summary>
        /// Chunk size for Copy: a 20000-byte file reports progress at 8192, 16384 and 20000.
        /// </summary>
        private const int BufferSize = 8192;

        /// <summary>
        /// What PostAync's callback receives: the response text, or null when the post failed.
        /// </summary>
        public delegate void PostCallbackDelagate(string html);

        /// <summary>
        /// timeOut is in milliseconds and bounds both the wait for the response and each read or
        /// write on the streams.
        /// </summary>
        public static string Get(string url, int timeOut)
        {
            var request = CreateRequest(url, "GET", timeOut);
            return ReadResponse(request);
        }

        public static string Post(string url, byte[] data, int timeOut)
        {
            var request = CreateRequest(url, "POST", timeOut);
            // The content type is set before WriteBody opens the request stream, because
            // HttpWebRequest rejects header changes after that.
            request.ContentType = "application/json; charset=utf-8";
            // A null or empty data array sends the POST with no body.
            WriteBody(request, data);
            return ReadResponse(request);
        }

        /// <summary>
        /// 在后台发送 Post，完成后把响应交给 callback；失败时交给它 null
        /// </summary>
        public static void PostAync(string url, byte[] data, int timeOut, PostCallbackDelagate callback)
        {
            // The callback runs on a thread-pool thread, not the caller's, and any exception from
            // Post, timeouts included, reaches it only as null.
            Task.Run(() =>
            {
                string html = null;
                try
                {
                    html = Post(url, data, timeOut);
                }
                catch (Exception)
                {
                }
                callback(html);
            });
        }

        /// <summary>
        /// 以 multipart/form-data 上传：fields 为表单字段，文件放在 "file" 字段，progress 报告已发送的文件字节与总字节
        /// </summary>
        public static string UploadFile(string url, string filePath, IDictionary<string, string> fields,
            Action<long, long> progress)
        {
            // The boundary is a fresh GUID in hex, so it is unlikely to occur inside the file
            // bytes.
            var boundary = "----" + Guid.NewGuid().ToString("N");
            var head = new StringBuilder();
            // Each field becomes its own part ahead of the file part, with the key and value
            // written as they are.
            foreach (var field in fields)
            {
                head.Append($"--{boundary}\r\nContent-Disposition: form-data; name=\"{field.Key}\"\r\n\r\n{field.Value}\r\n");
            }
            // The file part's headers end with a blank line, so the file bytes follow headBytes
            // directly.
            head.Append($"--{boundary}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{Path.GetFileName(filePath)}\"\r\n");
            head.Append("Content-Type: application/octet-stream\r\n\r\n");
            var headBytes = Encoding.UTF8.GetBytes(head.ToString());
            // The delimiter ending in "--" closes the multipart body.
            var tailBytes = Encoding.UTF8.GetBytes($"\r\n--{boundary}--\r\n");

            using (var file = File.OpenRead(filePath))
            {
                var request = CreateRequest(url, "POST", RequestTimeOut);
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // The length must equal exactly what is written, because write buffering is off:
                // 300 header bytes, a 10000-byte file and 44 tail bytes give 10344.
                request.ContentLength = headBytes.Length + file.Length + tailBytes.Length;
                // The file is streamed straight to the connection instead of being held in memory
                // first.
                request.AllowWriteStreamBuffering = false;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(headBytes, 0, headBytes.Length);
                    // Progress counts only file bytes against file.Length; the header and tail are
                    // not included.
                    Copy(file, stream, file.Length, progress);
                    stream.Write(tailBytes, 0, tailBytes.Length);
                }
                return ReadResponse(request);
            }
        }

        /// <summary>
        /// 下载到 savePath：有请求数据时以 Post 发送，否则 Get；progress 报告已收到的字节与响应长度
        /// </summary>
        public static void DownloadFile(string url, string savePath, byte[] data, Action<long, long> progress)
        {
            // The presence of data picks the method: null or empty data means GET, so WriteBody
            // below then returns at once.
            var request = CreateRequest(url, data == null || data.Length == 0 ? "GET" : "POST", RequestTimeOut);
            WriteBody(request, data);
            using (var response = GetResponse(request))
            using (var stream = response.GetResponseStream())
            using (var file = File.Create(savePath))
            {
                // The total is the response's ContentLength, which is -1 when the server sends no
                // length.
                Copy(stream, file, response.ContentLength, progress);
            }
        }

        /// <summary>
        /// 100000 ms, which is 100 seconds, for every upload and download.
        /// </summary>
        private const int RequestTimeOut = 100000;

        private static HttpWebRequest CreateRequest(string url, string method, int timeOut)
        {
            // new Uri throws UriFormatException on a malformed address before any request is made.
            var request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            request.Method = method;
            request.Timeout = timeOut;
            request.ReadWriteTimeout = timeOut;
            return request;
        }

        private static void WriteBody(HttpWebRequest request, byte[] data)
        {
            if (data == null || data.Length == 0)
                return;

            // ContentLength is set before the stream is opened, since it cannot change afterwards.
            request.ContentLength = data.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
        }

        private static string ReadResponse(HttpWebRequest request)
        {
            using (var response = GetResponse(request))
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Only timeouts are translated; other WebExceptions, HTTP error statuses among them,
        /// propagate unchanged.
        /// </summary>
        private static HttpWebResponse GetResponse(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Status == WebExceptionStatus.Timeout)
            {
                throw new TimeoutException(e.Message, e);
            }
        }

        /// <summary>
        /// Copies until Read returns 0, calling progress after each chunk with the running count;
        /// progress may be null.
        /// </summary>
        private static void Copy(Stream from, Stream to, long total, Action<long, long> progress)
        {
            var buffer = new byte[BufferSize];
            long current = 0;
            int count;
            while ((count = from.Read(buffer, 0, buffer.Length)) > 0)
            {
                to.Write(buffer, 0, count);
                current += count;
                progress?.Invoke(current, total);
            }
        }
    }
}
