/*
 * Resolves a domain name to IPv4 or IPv6 addresses by sending an HMAC-SHA256 signed GET to an
 * HTTPDNS gateway and checking its JSON reply. The constructor validates and stores the
 * credentials, gateway, optional identify value and one total time limit. ResolveAsync builds a
 * sorted, escaped query, signs it with the access key and the current UTC date, sends it under a
 * linked timeout token, and turns the fields r, t and c into an HttpDnsResult. Dispose releases
 * the HttpClient only when this instance created it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.Net.HttpDns;

/// <summary>HTTPDNS客户端。</summary>
public sealed class HttpDnsClient : IDisposable
{
    private readonly HttpClient _httpClient;
    /// <summary>
    /// True only when the constructor created _httpClient itself, so Dispose leaves a
    /// caller-supplied client open.
    /// </summary>
    private readonly bool _ownsHttpClient;
    private readonly string _accessKey;
    private readonly string _secret;
    private readonly Uri _gateway;
    private readonly string? _identify;
    /// <summary>
    /// One budget shared by sending, reading the body and parsing the JSON.
    /// </summary>
    private readonly TimeSpan _requestTimeout;

    /// <summary>初始化 <see cref="HttpDnsClient"/> 类的新实例。</summary>
    /// <param name="accessKey">用于请求认证的Access Key。</param>
    /// <param name="secret">用于生成请求签名的密钥。</param>
    /// <param name="httpClient">用于请求网关的HTTP客户端；未提供时创建并释放私有实例。</param>
    /// <param name="gateway">服务网关基础URI；为null时使用默认网关。</param>
    /// <param name="identify">针对域名的附加标识；为null或空白时不发送。</param>
    /// <param name="requestTimeout">发送请求与读取响应的总超时时间；为null时5秒。</param>
    public HttpDnsClient(
        string accessKey,
        string secret,
        HttpClient? httpClient = null,
        Uri? gateway = null,
        string? identify = null,
        TimeSpan? requestTimeout = default)
    {
        if (string.IsNullOrWhiteSpace(accessKey))
        {
            throw new ArgumentException("accessKey 不能为空或仅包含空白。", nameof(accessKey));
        }
        if (string.IsNullOrWhiteSpace(secret))
        {
            throw new ArgumentException("secret 不能为空或仅包含空白。", nameof(secret));
        }

        gateway = HttpDnsGateways.Normalize(gateway ?? new Uri("https://203.0.113.24/"), nameof(gateway));

        var effectiveTimeout = requestTimeout ?? TimeSpan.FromSeconds(5);
        // Zero, negative and oversized limits are refused here so the later CancelAfter call gets
        // a value it accepts; the 5-second default passes.
        if (effectiveTimeout <= TimeSpan.Zero || effectiveTimeout.TotalMilliseconds > uint.MaxValue - 1)
        {
            throw new ArgumentOutOfRangeException(
                nameof(requestTimeout), effectiveTimeout,
                $"requestTimeout 必须大于零且不超过 {uint.MaxValue - 1} 毫秒，实际值为 {effectiveTimeout}。");
        }

        _ownsHttpClient = httpClient is null;
        _httpClient = httpClient ?? new HttpClient();
        _accessKey = accessKey;
        _secret = secret;
        _gateway = gateway;
        _identify = identify;
        _requestTimeout = effectiveTimeout;
    }

    /// <summary>解析指定域名并返回HTTPDNS结果。</summary>
    public async Task<HttpDnsResult> ResolveAsync(string host, AddressFamily addressFamily = AddressFamily.InterNetwork, CancellationToken cancellationToken = default)
    {
        // CheckHostName returns Dns only for a host name, so IP literals, URLs with a scheme or
        // path, and blank input are refused before any work.
        if (string.IsNullOrWhiteSpace(host) || Uri.CheckHostName(host) != UriHostNameType.Dns)
        {
            throw new ArgumentException("host 必须是有效域名，不能是 URL、IP 地址或空白字符串。", nameof(host));
        }

        var recordType = addressFamily switch
        {
            AddressFamily.InterNetwork => 1,     // IPv4 A 记录。
            AddressFamily.InterNetworkV6 => 28,  // IPv6 AAAA 记录。
            _ => throw new ArgumentOutOfRangeException(nameof(addressFamily), addressFamily, "仅支持 InterNetwork（A）或 InterNetworkV6（AAAA）。"),
        };

        // A token that is already cancelled stops the call before any signing or request.
        cancellationToken.ThrowIfCancellationRequested();

        // 构建规范化查询串；签名必须由实际发送的同一查询串生成。
        var query = new SortedDictionary<string, string>(StringComparer.Ordinal)
        {
            ["host"] = host,
            ["type"] = recordType.ToString(CultureInfo.InvariantCulture),
        };
        if (!string.IsNullOrWhiteSpace(_identify))
        {
            query["identify"] = _identify;
        }

        // 显式编码查询串，使域名、识别标识等自由输入中的特殊字符在请求与签名中保持一致。
        var encodedQuery = string.Join("&", query.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
        // The same RFC 1123 string is signed and sent as the Date header, so both must stay
        // identical.
        var utcDate = DateTimeOffset.UtcNow.ToString("R", CultureInfo.InvariantCulture);
        // The ordinal sort fixes the key order as host, identify, type; for example host
        // example.com, type 1 and identify a b give host=example.com&identify=a%20b&type=1, the
        // exact text both signed here and sent below.
        var messageToSign = $"GET\n/dns/resolve\n{encodedQuery}\n{_accessKey}\n{utcDate}\n";
        using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(_secret));
        var signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(messageToSign)));

        // The relative part starts with a slash, so it replaces any path on the gateway and keeps
        // the request path equal to the signed /dns/resolve.
        using var request = new HttpRequestMessage(HttpMethod.Get, new Uri(_gateway, "/dns/resolve?" + encodedQuery));
        request.Headers.Add("X-HMAC-ACCESS-KEY", _accessKey);
        request.Headers.Add("X-HMAC-SIGNATURE", signature);
        request.Headers.Add("X-HMAC-ALGORITHM", "hmac-sha256");
        request.Headers.Add("Date", utcDate);

        // Linked to the caller's token, so either the caller or the time limit can cancel; the
        // last catch filter tells them apart.
        using var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        timeoutSource.CancelAfter(_requestTimeout);

        // 请求、响应读取和JSON解析共用同一个总时限。
        var body = string.Empty;
        try
        {
            // ResponseHeadersRead returns once headers arrive, so the body download below also
            // runs under the timeout token.
            using var response = await _httpClient
                .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, timeoutSource.Token)
                .ConfigureAwait(false);
            // A 403 counts as a result, not an error: no addresses and a fixed 30-minute lifetime.
            if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                // HTTP 403时返回空地址列表；响应体被忽略且不解析。
                return new HttpDnsResult(Array.Empty<IPAddress>(), TimeSpan.FromMinutes(30));
            }

            body = await response.Content.ReadAsStringAsync(timeoutSource.Token).ConfigureAwait(false);
            // Other failing statuses throw HttpRequestException, which no handler below catches,
            // so it reaches the caller unchanged.
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException(
                    $"HTTPDNS 请求 {request.RequestUri} 返回 HTTP {(int)response.StatusCode}。401：检查签名配置和 UTC 时间；403：检查域名白名单；404：无记录；5xx：尝试备用网关。响应正文：{body}",
                    null, response.StatusCode);
            }

            using var document = JsonDocument.Parse(body);
            var root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object)
            {
                throw new InvalidDataException($"网关 {_gateway} 解析 {host} 的响应根节点必须为 JSON 对象，实际为 {root.ValueKind}。");
            }
            if (!root.TryGetProperty("r", out var records) || records.ValueKind != JsonValueKind.Array)
            {
                throw new InvalidDataException($"网关 {_gateway} 解析 {host} 的字段 r 缺失或不是地址数组。");
            }
            // t becomes the result lifetime; fractional, negative or out-of-Int32 values fail
            // here.
            if (!root.TryGetProperty("t", out var ttlElement) || ttlElement.ValueKind != JsonValueKind.Number || !ttlElement.TryGetInt32(out var ttlSeconds) || ttlSeconds < 0)
            {
                throw new InvalidDataException($"网关 {_gateway} 解析 {host} 的字段 t 必须为非负的 32 位整数秒。");
            }
            // c must echo the requested type, 1 for A or 28 for AAAA, so a reply for the other
            // family is refused.
            if (!root.TryGetProperty("c", out var typeElement) || typeElement.ValueKind != JsonValueKind.Number || !typeElement.TryGetInt32(out var resultType) || resultType != recordType)
            {
                throw new InvalidDataException($"网关 {_gateway} 解析 {host} 的字段 c 必须匹配请求记录类型 {recordType}。");
            }

            var addresses = new List<IPAddress>();
            var index = 0;
            foreach (var record in records.EnumerateArray())
            {
                timeoutSource.Token.ThrowIfCancellationRequested();
                // An IPv6 string in an A reply, or any non-string entry, throws here.
                if (record.ValueKind != JsonValueKind.String
                    || !IPAddress.TryParse(record.GetString(), out var address)
                    || address.AddressFamily != addressFamily)
                {
                    throw new InvalidDataException($"网关 {_gateway} 解析 {host} 的字段 r[{index}] 不是有效的 {addressFamily} 地址。");
                }
                // IPAddress equality is by value, so repeats are dropped while first-seen order is
                // kept; index still counts every entry so messages name the real array position.
                // An empty r array yields an empty list with the given lifetime.
                if (!addresses.Contains(address))
                {
                    addresses.Add(address);
                }
                index++;
            }

            return new HttpDnsResult(addresses.AsReadOnly(), TimeSpan.FromSeconds(ttlSeconds));
        }
        catch (JsonException exception)
        {
            throw new InvalidDataException(
                $"网关 {_gateway} 解析 {host} 返回无效 JSON；内部异常包含路径及行号。响应正文：{body}",
                exception);
        }
        catch (InvalidDataException exception)
        {
            // Appends the body to validation errors raised in the try; the InvalidDataException
            // thrown by the JSON handler is not caught by this sibling clause, so the body is
            // added once.
            throw new InvalidDataException(
                exception.Message + " 响应正文：" + body, exception);
        }
        catch (OperationCanceledException exception) when (!cancellationToken.IsCancellationRequested)
        {
            // Runs only when the caller's token is not cancelled, so the cancellation came from
            // the time limit; a caller cancellation propagates as OperationCanceledException.
            throw new TimeoutException($"HTTPDNS 请求 {request.RequestUri} 超过时限 {_requestTimeout}；请检查网关可达性、代理和网络状态。", exception);
        }
    }

    /// <summary>释放自行创建的HttpClient。</summary>
    public void Dispose()
    {
        // An injected HttpClient is left for its owner to dispose.
        if (_ownsHttpClient)
        {
            _httpClient.Dispose();
        }
    }
}
