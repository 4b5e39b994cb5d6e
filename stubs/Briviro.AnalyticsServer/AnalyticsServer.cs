// Stand-in for the servers that Briviro posts to: the analytics server (POST /api/v1/analyze and
// /api/v1/monitor) and the statistics server (POST /stat/api/v1/channels/stats). It listens on 127.0.0.1
// only; the SDK reaches it as its HTTP proxy (WebRequest.DefaultWebProxy, app.config defaultProxy or
// http_proxy), so the hosts the code names are never called. Each body is checked as the protocol defines
// and answered as those servers answer; every request is kept in Received.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Briviro.AnalyticsServer
{
    /// <summary>One request the server got, with the verdict it answered.</summary>
    public class Received
    {
        public string Path;
        public string Body;
        public bool Accepted;
        public string Reply;
        public JObject Json => Body.StartsWith("{") ? JObject.Parse(Body) : null;
        public IDictionary<string, string> Form => AnalyticsServer.ParseForm(Body);
    }

    public sealed class AnalyticsServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _signKey;

        public BlockingCollection<Received> Received { get; } = new BlockingCollection<Received>();

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <param name="port">0 takes a free port.</param>
        /// <param name="signKey">The key of the channel-stats HMAC signature.</param>
        public AnalyticsServer(int port = 0, string signKey = "YOUR_SIGN_KEY")
        {
            _signKey = signKey;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(Accept);
        }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n"))
                {
                    var b = stream.ReadByte();
                    if (b < 0) return;
                    head.Append((char)b);
                }
                var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var requestLine = lines[0].Split(' ');
                var headers = lines.Skip(1).Select(l => l.Split(new[] { ':' }, 2))
                    .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
                if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                var body = new byte[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
                for (var read = 0; read < body.Length;)
                {
                    var n = stream.Read(body, read, body.Length - read);
                    if (n <= 0) return;
                    read += n;
                }
                // A proxy request names the whole URL; a direct one only the path.
                var target = requestLine[1];
                var path = target.StartsWith("http") ? new Uri(target).AbsolutePath : target;
                var item = new Received { Path = path, Body = Encoding.UTF8.GetString(body) };
                var status = "200 OK";
                if (requestLine[0] != "POST") status = "405 Method Not Allowed";
                else if (path == "/api/v1/analyze") Answer(item, CheckAnalyze(item.Json, headers));
                else if (path == "/api/v1/monitor") Answer(item, CheckMonitor(item.Json));
                else if (path == "/stat/api/v1/channels/stats") AnswerChannel(item);
                else status = "404 Not Found";
                var reply = Encoding.UTF8.GetBytes(item.Reply ?? "");
                Write(stream, $"HTTP/1.1 {status}\r\nContent-Type: application/json;charset=utf-8\r\nContent-Length: {reply.Length}\r\nConnection: close\r\n\r\n");
                stream.Write(reply, 0, reply.Length);
                Received.Add(item);
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The analytics server answers {code, message}; message "success" accepts the data.</summary>
        private static void Answer(Received item, string error)
        {
            item.Accepted = error == null;
            item.Reply = new JObject { ["code"] = error == null ? "success" : "fail", ["message"] = error ?? "success" }.ToString();
        }

        /// <summary>{launch:[{session_id, datetime}], header:{deviceid_md5, appkey, app_version, ...}, body:{event:[...], error:[...]}}</summary>
        private static string CheckAnalyze(JObject data, IDictionary<string, string> headers)
        {
            if (!headers.TryGetValue("X-MengYou-API", out var api) || api != "windows") return "missing X-MengYou-API: windows";
            if (data == null) return "body is not JSON";
            if (!(data["launch"] is JArray launch) || launch.Count == 0 || launch.Any(l => Empty(l["session_id"]))) return "launch needs session_id";
            var header = data["header"];
            if (header == null || new[] { "deviceid_md5", "appkey", "app_version" }.Any(k => Empty(header[k]))) return "header needs deviceid_md5, appkey and app_version";
            if (!(data["body"]?["event"] is JArray events) || !(data["body"]["error"] is JArray errors)) return "body needs event and error lists";
            if (events.Count + errors.Count == 0) return "nothing to record";
            if (events.Any(e => Empty(e["event_id"]) || Empty(e["session_id"]) || Empty(e["datetime"]))) return "event needs event_id, session_id and datetime";
            if (errors.Any(e => Empty(e["context"]))) return "error needs context";
            return null;
        }

        /// <summary>{appkey, platform:"pc", monitor_list:[{monitor_type, service_address, ...}]}</summary>
        private static string CheckMonitor(JObject data)
        {
            if (data == null) return "body is not JSON";
            if (Empty(data["appkey"])) return "appkey missing";
            if ((string)data["platform"] != "pc") return "platform must be pc";
            if (!(data["monitor_list"] is JArray list) || list.Count == 0) return "monitor_list is empty";
            if (list.Any(m => Empty(m["monitor_type"]) || Empty(m["service_address"]))) return "monitor needs monitor_type and service_address";
            return null;
        }

        /// <summary>
        /// Form fields systemCode, appVersion, actionType, channelName, deviceId, userId and sign: sign is the
        /// lowercase hex HMAC-SHA256 of the other fields, sorted by name, as name=encoded value joined by "&amp;".
        /// The statistics server answers {statusCode, message}; 200 accepts.
        /// </summary>
        private void AnswerChannel(Received item)
        {
            var form = item.Form;
            var names = new[] { "systemCode", "appVersion", "actionType", "channelName", "deviceId", "userId" };
            int code;
            string message;
            if (names.Any(n => !form.ContainsKey(n)) || !form.TryGetValue("sign", out var sign)) { code = 400; message = "missing field"; }
            else if (string.IsNullOrEmpty(form["systemCode"]) || string.IsNullOrEmpty(form["channelName"])) { code = 400; message = "systemCode and channelName are required"; }
            else
            {
                var text = string.Join("&", names.OrderBy(n => n, StringComparer.Ordinal).Select(n => n + "=" + Encode(form[n])));
                using (var mac = new HMACSHA256(Encoding.UTF8.GetBytes(_signKey)))
                {
                    var expected = string.Concat(mac.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
                    code = expected == sign ? 200 : 401;
                    message = code == 200 ? "success" : "sign error";
                }
            }
            item.Accepted = code == 200;
            item.Reply = new JObject { ["statusCode"] = code, ["message"] = message }.ToString();
        }

        private static bool Empty(JToken token) => token == null || string.IsNullOrEmpty((string)token);

        /// <summary>Percent-encodes UTF-8 bytes in upper case, keeping letters, digits and -_.!*()~'.</summary>
        private static string Encode(string value)
        {
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(value))
            {
                var c = (char)b;
                if (b < 128 && (char.IsLetterOrDigit(c) || "-_.!*()~'".IndexOf(c) >= 0)) sb.Append(c);
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public static IDictionary<string, string> ParseForm(string body)
        {
            return body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        /// <summary>BriviroAnalyticsServer [port]: serves until Enter (or, without a console, until it is ended) and prints each request with its verdict.</summary>
        private static void Main(string[] args)
        {
            using (var server = new AnalyticsServer(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                Console.WriteLine($"listening on http://127.0.0.1:{server.Port}/ (use it as the proxy); Enter stops");
                Task.Run(() =>
                {
                    foreach (var r in server.Received.GetConsumingEnumerable())
                        Console.WriteLine($"POST {r.Path} {(r.Accepted ? "accepted" : "refused")}: {r.Body}\n  -> {r.Reply}");
                });
                // Without a console (stdin closed) it serves until the process is ended.
                if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
