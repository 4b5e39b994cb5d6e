/*
 * Collects per-request HTTP DNS timing metrics, fetches a sampling policy from a remote endpoint,
 * and posts per-domain-and-address statistics plus sampled error details. Record puts samples into
 * a bounded channel. FlushAsync drains that channel, groups samples by domain and remote IP, keeps
 * error events according to the policy's rules, and posts one JSON payload. The policy is an
 * immutable record swapped with volatile writes. It starts disabled, so nothing is posted until
 * RefreshSamplingAsync succeeds, and posting stops once the policy's validity deadline passes.
 * Both network calls go through SendAsync, which adds headers, applies a local timeout and wraps
 * failures with context.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;

namespace Sytazo.Net.HttpDns;

internal sealed class HttpDnsMonitor
{
    private const string DefaultReportEndpoint = "https://vigil-gateway.example/api/report/";
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Reporting needs monitoring enabled and a non-blank API key; without both, refreshes do
    /// nothing and flushes only discard samples.
    /// </summary>
    private readonly bool _canReport;
    private readonly HttpDnsOptions _options;
    private readonly Uri _reportEndpoint;
    private readonly Uri _samplingEndpoint;
    private readonly Channel<MetricSample> _samples;
    /// <summary>
    /// Replaced as a whole and read through Volatile, so each reader gets one consistent snapshot
    /// of all policy fields.
    /// </summary>
    private SamplingPolicy _policy;
    /// <summary>
    /// Holds 1 while a flush runs and 0 otherwise; used as a lock-free reentrancy flag.
    /// </summary>
    private int _consumerActive;

    internal HttpDnsMonitor(HttpClient httpClient, HttpDnsOptions options)
    {
        _httpClient = httpClient;
        _options = options;
        _canReport = options.EnableMonitoring && !string.IsNullOrWhiteSpace(options.MonitorApiKey);
        var appName = Uri.EscapeDataString(options.AppName);
        // AppName is escaped so it forms a single path segment. The trailing slash keeps it as a
        // directory-style segment.
        _reportEndpoint = options.MonitorEndpoint ?? new Uri(DefaultReportEndpoint + appName + "/");
        _samplingEndpoint = options.SamplingEndpoint
            ?? new Uri(_reportEndpoint, "/api/sampling/" + appName);
        // The initial policy is disabled and has deadlines of 0, so FlushAsync drops every batch
        // until a refresh installs real values.
        _policy = new SamplingPolicy(
            false, 0, 0, options.MonitorFlushInterval, options.MonitorBatchSize, []);
        // Capacity is twice the configured batch size. When the channel is full, the oldest sample
        // is dropped, so writers never wait.
        _samples = Channel.CreateBounded<MetricSample>(new BoundedChannelOptions(options.MonitorBatchSize * 2)
        {
            FullMode = BoundedChannelFullMode.DropOldest,
            SingleReader = true,
            AllowSynchronousContinuations = false
        });
    }

    internal Uri SamplingEndpoint => _samplingEndpoint;
    internal Uri ReportEndpoint => _reportEndpoint;
    internal bool CanReport => _canReport;
    internal TimeSpan FlushInterval => Volatile.Read(ref _policy).FlushInterval;
    /// <summary>
    /// This is an Environment.TickCount64 millisecond value, not wall-clock time.
    /// </summary>
    internal long RefreshDeadline => Volatile.Read(ref _policy).RefreshDeadline;
    internal bool BatchReady => _samples.Reader.Count >= Volatile.Read(ref _policy).BatchSize;

    /// <summary>
    /// The result of TryWrite is ignored, so recording is fire-and-forget.
    /// </summary>
    internal void Record(HttpDnsRequestMetrics metrics, bool failover)
        => _samples.Writer.TryWrite(new MetricSample(metrics, failover));

    internal async Task RefreshSamplingAsync(CancellationToken token)
    {
        // Returns without any request, leaving the current policy unchanged.
        if (!CanReport)
        {
            return;
        }

        using var request = new HttpRequestMessage(HttpMethod.Get, _samplingEndpoint);
        // Transport, timeout and HTTP status failures from SendAsync propagate unwrapped. Only
        // parsing errors below get the response body added.
        var body = await SendAsync(request, "采样配置拉取", token).ConfigureAwait(false);
        try
        {
            using var document = JsonDocument.Parse(body);
            var root = document.RootElement;
            var current = Volatile.Read(ref _policy);
            // "r" and "rf" are required. The other fields fall back to the current policy's values
            // when absent.
            var enabled = Required(root, "r", JsonValueKind.True, JsonValueKind.False).GetBoolean();
            var refreshSeconds = Integer(root, "rf", 1, int.MaxValue);
            var flush = root.TryGetProperty("fi", out _) ? TimeSpan.FromSeconds(Integer(root, "fi", 1, 300)) : current.FlushInterval;
            var batch = root.TryGetProperty("bs", out _) ? Integer(root, "bs", 1, 1000) : current.BatchSize;
            var rules = current.Rules;
            if (root.TryGetProperty("es", out _))
            {
                // Rules are sorted by descending threshold so that FlushAsync can take the first
                // rule whose threshold is exceeded.
                rules = Required(root, "es", JsonValueKind.Array).EnumerateArray()
                    .Select(value =>
                    {
                        var threshold = Integer(value, "t", 0, int.MaxValue);
                        var rateElement = Required(value, "r", JsonValueKind.Number);
                        if (!rateElement.TryGetDouble(out var rate) || !double.IsFinite(rate) || rate < 0 || rate > 1)
                        {
                            throw new InvalidDataException($"采样接口 {_samplingEndpoint} 的 es.r 必须为 [0, 1] 范围内的有限数值。");
                        }
                        return new SampleRule(threshold, rate);
                    })
                    .OrderByDescending(rule => rule.Threshold)
                    .ToArray();
            }
            // With rf = 60 at tick 1,000,000, the refresh deadline is 1,060,000 and the validity
            // deadline, five minutes later, is 1,360,000.
            var refresh = Environment.TickCount64 + (long)TimeSpan.FromSeconds(refreshSeconds).TotalMilliseconds;
            // The new policy is written only after every field has been validated, so a bad
            // response leaves the previous policy fully in effect.
            Volatile.Write(ref _policy, new SamplingPolicy(enabled, refresh, refresh + (long)TimeSpan.FromMinutes(5).TotalMilliseconds, flush, batch, rules));
        }
        catch (JsonException ex)
        {
            throw new InvalidDataException($"采样配置拉取失败；接口：{_samplingEndpoint}；配置 MonitorTimeout：{_options.MonitorTimeout.TotalMilliseconds} ms。原因：{ex.Message} 响应正文：{body}", ex);
        }
        catch (InvalidDataException ex)
        {
            throw new InvalidDataException($"采样配置拉取失败；接口：{_samplingEndpoint}；配置 MonitorTimeout：{_options.MonitorTimeout.TotalMilliseconds} ms。原因：{ex.Message} 响应正文：{body}", ex);
        }
    }

    internal async Task FlushAsync(CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        // A concurrent call returns at once instead of waiting, and its samples stay queued for
        // the running or next flush.
        if (Interlocked.CompareExchange(ref _consumerActive, 1, 0) != 0)
        {
            return;
        }

        try
        {
            var policy = Volatile.Read(ref _policy);
            var aggregates = new Dictionary<AddressKey, Aggregate>();
            var events = new JsonArray();
            var eventCount = 0;
            // Reads at most the number of samples queued now, so samples written during the loop
            // wait for the next flush.
            var pending = _samples.Reader.Count;
            // Samples are drained even when reporting is disabled, so they are discarded rather
            // than kept.
            while (pending-- > 0 && _samples.Reader.TryRead(out var sample))
            {
                var metrics = sample.Metrics;
                var key = new AddressKey(metrics.Domain, metrics.RemoteIp);
                if (!aggregates.TryGetValue(key, out var aggregate))
                {
                    aggregate = new Aggregate();
                    aggregates.Add(key, aggregate);
                }
                aggregate.Add(sample);
                if (metrics.ErrorPhase is not null)
                {
                    eventCount++;
                    // eventCount is the ordinal of this error within the current flush. With rules
                    // (100, 0.1) and (10, 0.5), errors 1–10 are always kept, 11–100 are kept with
                    // probability 0.5, and later ones with 0.1. With no matching rule, the rate is
                    // 1.
                    var rate = policy.Rules.Where(rule => eventCount > rule.Threshold)
                        .Select(rule => rule.Rate).DefaultIfEmpty(1).First();
                    // Random.Shared 为进程共享的线程安全实例，无需每次分配新实例；
                    // 采样只决定是否保留详情，因此使用非 CSPRNG。
                    if (Random.Shared.NextDouble() < rate)
                    {
                        var message = metrics.ErrorMessage ?? string.Empty;
                        events.Add(new JsonObject
                        {
                            ["ts"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                            ["m"] = message.Length > 1024 ? message[..1024] : message,
                            ["t"] = new JsonObject { ["d"] = metrics.Domain, ["i"] = metrics.RemoteIp }
                        });
                    }
                }
            }
            // A policy not refreshed within five minutes past its refresh deadline blocks posting,
            // and the drained samples are lost.
            if (aggregates.Count == 0 || !CanReport || !policy.Enabled || Environment.TickCount64 >= policy.ValidDeadline)
            {
                return;
            }

            var metricsArray = new JsonArray();
            foreach (var item in aggregates)
            {
                var aggregate = item.Value;
                var values = new JsonObject { ["req"] = aggregate.Requests };
                if (aggregate.Failures > 0) values["fail"] = aggregate.Failures;
                if (aggregate.Failovers > 0) values["fo"] = aggregate.Failovers;
                // Averages use different divisors. TCP and TTFB divide by successes, while TLS
                // divides only by samples with TLS timings; two successes with 30 and 50 ms
                // connects give tcp 40. Zero values are left out.
                if (aggregate.Successes > 0 && aggregate.Tcp > 0) values["tcp"] = aggregate.Tcp / aggregate.Successes;
                if (aggregate.TlsCount > 0 && aggregate.Tls > 0) values["tls"] = aggregate.Tls / aggregate.TlsCount;
                if (aggregate.Successes > 0 && aggregate.Ttfb > 0) values["ttfb"] = aggregate.Ttfb / aggregate.Successes;
                metricsArray.Add(new JsonObject
                {
                    ["l"] = new JsonObject { ["d"] = item.Key.Domain, ["i"] = item.Key.Address },
                    ["v"] = values
                });
            }

            var payload = new JsonObject
            {
                ["g"] = new JsonObject { ["d"] = _options.DeviceId, ["a"] = _options.AppName },
                ["ts"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["m"] = metricsArray,
                ["e"] = events.Count > 0 ? events : null
            };
            using var request = new HttpRequestMessage(HttpMethod.Post, _reportEndpoint)
            {
                Content = new StringContent(payload.ToJsonString(), System.Text.Encoding.UTF8, "application/json")
            };
            // A send failure propagates to the caller. The drained samples are not requeued.
            await SendAsync(request, "监控上报", token).ConfigureAwait(false);
        }
        finally
        {
            // Cleared in finally so that a failed or cancelled flush does not block every later
            // flush.
            Volatile.Write(ref _consumerActive, 0);
        }
    }

    private JsonElement Required(JsonElement root, string field, params JsonValueKind[] kinds)
    {
        // A non-object element fails the same way as a missing field, so a top-level array or
        // scalar response is rejected.
        if (root.ValueKind != JsonValueKind.Object
            || !root.TryGetProperty(field, out var value)
            || !kinds.Contains(value.ValueKind))
        {
            throw new InvalidDataException($"采样接口 {_samplingEndpoint} 的字段 {field} 缺失或类型错误，预期为 {string.Join("/", kinds)}。");
        }
        return value;
    }

    private int Integer(JsonElement root, string field, int minimum, int maximum)
    {
        var value = Required(root, field, JsonValueKind.Number);
        // TryGetInt32 rejects fractional values and values outside the int range. Both bounds are
        // inclusive.
        if (!value.TryGetInt32(out var result) || result < minimum || result > maximum)
        {
            throw new InvalidDataException($"采样接口 {_samplingEndpoint} 的字段 {field} 必须为 [{minimum}, {maximum}] 范围内的整数，实际为 {value}。");
        }
        return result;
    }

    private async Task<string> SendAsync(HttpRequestMessage request, string operation, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        // The local timeout is linked with the caller's token, so either one cancels the request
        // and the body read.
        using var localTimeout = new CancellationTokenSource(_options.MonitorTimeout);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(token, localTimeout.Token);
        AddHeaders(request);
        HttpResponseMessage response;
        string text;
        try
        {
            response = await _httpClient
                .SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linked.Token)
                .ConfigureAwait(false);
            using (response)
            {
                // The body is read before the status check so that error responses can quote it.
                text = await response.Content.ReadAsStringAsync(linked.Token).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException ex) when (!token.IsCancellationRequested)
        {
            if (localTimeout.IsCancellationRequested)
            {
                throw new TimeoutException(
                    $"{operation}失败；接口：{request.RequestUri}；本地 MonitorTimeout：{_options.MonitorTimeout.TotalMilliseconds} ms 已到期。原因：{ex.Message}",
                    ex);
            }
            // Neither the caller nor the local timeout cancelled here, so the cancellation came
            // from inside the client pipeline.
            throw new HttpRequestException(
                $"{operation}失败；接口：{request.RequestUri}；配置 MonitorTimeout：{_options.MonitorTimeout.TotalMilliseconds} ms，未触发本地超时；请求被外部 HttpClient 或处理程序取消/超时（HttpClient.Timeout：{_httpClient.Timeout.TotalMilliseconds} ms），并非调用方取消。原因：{ex.Message}",
                ex);
        }
        catch (Exception ex) when (ex is HttpRequestException or IOException)
        {
            // If the caller cancelled while the transport failed, cancellation is reported in
            // place of the transport error.
            token.ThrowIfCancellationRequested();
            throw new HttpRequestException(
                $"{operation}失败；接口：{request.RequestUri}；配置 MonitorTimeout：{_options.MonitorTimeout.TotalMilliseconds} ms。原因：{ex.Message}",
                ex,
                (ex as HttpRequestException)?.StatusCode);
        }
        // A cancellation that arrives after a complete response still wins over returning the
        // body.
        token.ThrowIfCancellationRequested();
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException(
                $"{operation}失败；接口：{request.RequestUri}；配置 MonitorTimeout：{_options.MonitorTimeout.TotalMilliseconds} ms；HTTP {(int)response.StatusCode}。响应正文：{text}",
                null,
                response.StatusCode);
        }
        return text;
    }

    private void AddHeaders(HttpRequestMessage request)
    {
        request.Headers.Add("x-device-id", _options.DeviceId);
        if (!string.IsNullOrWhiteSpace(_options.MonitorApiKey))
        {
            request.Headers.Add("x-vigil-api-key", _options.MonitorApiKey);
        }
    }

    /// <summary>
    /// A value-equality record struct, so samples with the same domain and remote IP share one
    /// aggregate.
    /// </summary>
    private readonly record struct AddressKey(string Domain, string Address);

    private sealed record MetricSample(HttpDnsRequestMetrics Metrics, bool Failover);
    private sealed record SampleRule(int Threshold, double Rate);
    private sealed record SamplingPolicy(
        bool Enabled,
        long RefreshDeadline,
        long ValidDeadline,
        TimeSpan FlushInterval,
        int BatchSize,
        SampleRule[] Rules);

    /// <summary>
    /// Accumulates totals for one domain and address. Averages are computed only when the payload
    /// is built.
    /// </summary>
    private sealed class Aggregate
    {
        internal int Requests { get; private set; }
        internal int Failures { get; private set; }
        internal int Failovers { get; private set; }
        internal int Successes { get; private set; }
        internal double Tcp { get; private set; }
        internal double Tls { get; private set; }
        internal int TlsCount { get; private set; }
        internal double Ttfb { get; private set; }

        internal void Add(MetricSample sample)
        {
            var metrics = sample.Metrics;
            Requests++;
            if (sample.Failover) Failovers++;
            // Failed requests count toward the request and failure totals but add no timings.
            if (metrics.ErrorPhase is not null)
            {
                Failures++;
                return;
            }
            Successes++;
            // Negative spans are clamped to 0 so that inconsistent timestamps cannot lower the
            // totals.
            Tcp += Math.Max(0, metrics.ConnectEndMs - metrics.ConnectStartMs);
            if (metrics.TlsStartMs is not null && metrics.TlsEndMs is not null)
            {
                TlsCount++;
                Tls += Math.Max(0, metrics.TlsEndMs.Value - metrics.TlsStartMs.Value);
            }
            // TTFB is measured from TLS end when present, otherwise from connect end, so the
            // handshake time is not counted twice.
            Ttfb += Math.Max(0, metrics.ResponseStartMs - (metrics.TlsEndMs ?? metrics.ConnectEndMs));
        }
    }
}
