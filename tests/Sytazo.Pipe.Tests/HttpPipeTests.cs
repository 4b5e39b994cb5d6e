/*
 * Drives JsonHttpPipe against a local HttpListener that echoes each request back as JSON holding
 * the method, the path and the raw body. The constructor picks a free port and starts the accept
 * loop. Serve hands each context to Answer on its own task, and Dispose closes the listener. A few
 * paths change the reply: /fail answers 500, /slow waits three seconds and /download returns 20000
 * zero bytes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Pipe.Http;
using Xunit;

namespace Sytazo.Pipe.Tests
{
    [Reqeust("echo", ReqeustType.Post, ApiPrefix = "/api/")]
    [DataContract]
    public class EchoRequest : JsonRequest
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Parameters go into the path by Order, not by declaration order: Id = 7 is formatted by
    /// {0:D3} to 007 and comes before Kind, giving /api/items/007/pen.
    /// </summary>
    [Reqeust("items", ReqeustType.Get, ApiPrefix = "/api/")]
    public class ItemRequest : RewriteGetRequest
    {
        [GetRequestParameter(Order = 2)]
        public string Kind { get; set; }

        [GetRequestParameter(Order = 1, Format = "{0:D3}")]
        public int Id { get; set; }
    }

    [Reqeust("upload", ReqeustType.Post)]
    public class NoteUploadRequest : UploadFileRequest
    {
        [DataMember(Name = "owner")]
        public string Owner { get; set; }
    }

    [Reqeust("download", ReqeustType.Get)]
    [DataContract]
    public class NoteDownloadRequest : DownloadFileRequest
    {
    }

    [DataContract]
    public class EchoResponse : JsonResponse
    {
        [DataMember(Name = "method")]
        public string Method { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "body")]
        public string Body { get; set; }

        /// <summary>
        /// A reply counts as succeeded only when a method field was read; the failure cases leave
        /// Method null.
        /// </summary>
        public override bool Succeed => Method != null;
    }

    // RequestBase.Host is static: every request of these tests goes through this one class, one at a time.
    public class HttpPipeTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _host;
        private readonly JsonHttpPipe _pipe = new JsonHttpPipe();

        public HttpPipeTests()
        {
            // Binding to port 0 lets the system pick a free port, and the probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _host = $"127.0.0.1:{port}";
            _listener.Prefixes.Add($"http://{_host}/");
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // When Dispose closes the listener, the pending wait throws, and returning here
                // ends the loop.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                // Each request is answered on its own task, so a delayed /slow reply does not hold
                // up a later request.
                _ = Task.Run(() => Answer(context));
            }
        }

        private static async Task Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var body = new StreamReader(context.Request.InputStream).ReadToEnd();
            byte[] reply;
            if (path == "/fail") context.Response.StatusCode = 500;
            if (path == "/slow") await Task.Delay(3000);
            if (path == "/download")
                reply = new byte[20000];
            else
                reply = Encoding.UTF8.GetBytes(
                    $"{{\"method\":\"{context.Request.HttpMethod}\",\"path\":\"{path}\",\"body\":{Quote(body)}}}");
            // Setting the length before writing sends a fixed Content-Length, 20000 for /download,
            // rather than a chunked reply.
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Backslashes are escaped first, so the backslashes added for quotes and line breaks are
        /// not doubled; a"b becomes "a\"b".
        /// </summary>
        private static string Quote(string text) =>
            "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n") + "\"";

        public void Dispose() => _listener.Close();

        [Fact]
        public void TypedGetPostAndAsyncPostReachTheHostAndParseTheReply()
        {
            var post = _pipe.Post<EchoRequest, EchoResponse>(new EchoRequest { Host = _host, Name = "ann" });
            Assert.Equal("POST", post.Method);
            Assert.Equal("/api/echo", post.Path);
            Assert.Equal("{\"name\":\"ann\"}", post.Body);

            var asyncPost = _pipe.PostAync<EchoRequest, EchoResponse>(new EchoRequest { Name = "bob" });
            Assert.Equal("{\"name\":\"bob\"}", asyncPost.Body);

            var get = _pipe.Get<ItemRequest, EchoResponse>(new ItemRequest { Id = 7, Kind = "pen" });
            Assert.Equal("GET", get.Method);
            Assert.Equal("/api/items/007/pen", get.Path);
        }

        [Fact]
        public void FailuresComeBackAsErrorCodes()
        {
            new EchoRequest { Host = _host }; // Host is shared by every request
            var failed = _pipe.Get<RewriteGetRequest, EchoResponse>(new FailRequest());
            Assert.Equal(ErrorCode.WebError, failed.ErrorCode);
            Assert.Null(failed.Method);

            // The server waits 3000 ms on /slow, far beyond the 300 ms TimeOut, so the call ends
            // as ErrorCode.TimeOut.
            var slow = _pipe.Get<RewriteGetRequest, EchoResponse>(new SlowRequest { TimeOut = 300 });
            Assert.Equal(ErrorCode.TimeOut, slow.ErrorCode);

            // A host with a space cannot form a URI, and the pipe returns that as InvalidUri in
            // the response instead of throwing.
            var bad = _pipe.Get<EchoRequest, EchoResponse>(new EchoRequest { Host = "bad host:port" });
            Assert.Equal(ErrorCode.InvalidUri, bad.ErrorCode);
        }

        [Reqeust("fail", ReqeustType.Get, ApiPrefix = "/")]
        private class FailRequest : RewriteGetRequest { }

        [Reqeust("slow", ReqeustType.Get, ApiPrefix = "/")]
        private class SlowRequest : RewriteGetRequest { }

        [Reqeust("slow", ReqeustType.Post, ApiPrefix = "/")]
        [DataContract]
        private class SlowPostRequest : JsonRequest { }

        [Fact]
        public void ConcurrentAsyncPostsEachGetTheirOwnReply()
        {
            new EchoRequest { Host = _host }; // Host is shared by every request
            // The slow post goes first on another task, and the 500 ms sleep lets it reach the
            // server before the fast post; each must still read back its own path.
            var slow = Task.Run(() => _pipe.PostAync<SlowPostRequest, EchoResponse>(new SlowPostRequest()));
            Thread.Sleep(500);
            var fast = _pipe.PostAync<EchoRequest, EchoResponse>(new EchoRequest { Name = "bob" });
            Assert.Equal("/api/echo", fast.Path);
            Assert.Equal("/slow", slow.Result.Path);
        }

        [Fact]
        public void UploadSendsFieldsAndFileAndDownloadSavesTheReply()
        {
            var source = Path.GetTempFileName();
            File.WriteAllText(source, "ink strokes");
            var uploaded = false;
            // The host ends with a slash and the upload route has no ApiPrefix; the echoed path is
            // /upload.
            var upload = new NoteUploadRequest { Host = _host + "/", FilePath = source, Owner = "ann" };
            upload.UploadComplated += (s, e) => uploaded = true;
            var reply = _pipe.UploadFile<NoteUploadRequest, EchoResponse>(upload);
            Assert.Equal("/upload", reply.Path);
            // The echoed multipart body shows the owner field under its DataMember name, then the
            // file part with the temp file's name and text.
            Assert.Contains("name=\"owner\"\r\n\r\nann\r\n", reply.Body);
            Assert.Contains($"filename=\"{Path.GetFileName(source)}\"", reply.Body);
            Assert.Contains("ink strokes", reply.Body);
            Assert.True(uploaded);

            var target = Path.GetTempFileName();
            long last = 0, total = 0;
            var completed = false;
            // No Host is set, so the download reuses the shared Host from the upload above.
            var download = new NoteDownloadRequest { SavePath = target };
            download.DownloadProgressChanged += (s, e) => (last, total) = (e.CurrentProgress, e.TotalProgress);
            download.DownloadComplated += (s, e) => completed = true;
            var result = _pipe.DownloadFile<NoteDownloadRequest, EchoResponse>(download);
            Assert.Equal(ErrorCode.Unknow, result.ErrorCode);
            Assert.Equal(20000, new FileInfo(target).Length);
            Assert.Equal(20000, total);
            // The last progress event reports fewer bytes than the total, while the completion
            // event still fires.
            Assert.InRange(last, 1, 19999);
            Assert.True(completed);
        }
    }
}
