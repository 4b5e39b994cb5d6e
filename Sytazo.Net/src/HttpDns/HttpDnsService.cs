using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;

namespace Sytazo.Net.HttpDns;

/// <summary>
/// HTTPDNS 服务：经配置的网关依次故障转移解析域名，按有效期缓存结果，按连接健康状况排序地址，
/// 并把连接结果交给数据上报。
/// </summary>
public sealed class HttpDnsService : IAsyncDisposable
{
    private readonly HttpDnsOptions _options;
    private readonly HttpClient _httpClient;
    private readonly bool _ownsHttpClient;
    private readonly HttpDnsClient[] _clients;
    private readonly HttpDnsConnectionState _state;
    private readonly HttpDnsMonitor _monitor;
    private readonly ConcurrentDictionary<(string Host, AddressFamily Family), CacheEntry> _cache = new();
    private readonly ConcurrentDictionary<DnsEndPoint, IPAddress> _firstChoices = new();
    private readonly ConcurrentDictionary<DnsEndPoint, byte> _failingOver = new();
    private readonly SemaphoreSlim _flushSignal = new(0, 1);
    private readonly CancellationTokenSource _disposeSource = new();
    private readonly Task _monitorLoop;
    private int _gatewayIndex;
    private int _disposed;

    /// <summary>初始化服务；配置无效时抛出异常。</summary>
    /// <param name="options">HttpDNS 选项。</param>
    /// <param name="httpClient">请求网关和上报端点的客户端；未提供时创建并释放私有实例。</param>
    public HttpDnsService(HttpDnsOptions options, HttpClient? httpClient = null)
    {
        options.Validate();
        _options = options;
        _ownsHttpClient = httpClient is null;
        _httpClient = httpClient ?? new HttpClient();
        _clients = options.Gateways
            .Select(gateway => new HttpDnsClient(options.AccessKey, options.Secret, _httpClient, gateway, options.Identify, options.ResolveTimeout))
            .ToArray();
        _state = new HttpDnsConnectionState(options.DiagnosisCapacity, options.ConnectionHistoryCapacity);
        _monitor = new HttpDnsMonitor(_httpClient, options);
        _monitorLoop = _monitor.CanReport ? Task.Run(() => MonitorLoopAsync(_disposeSource.Token)) : Task.CompletedTask;
    }

    /// <summary>网关解析、数据上报等内部操作失败时引发。</summary>
    public event EventHandler<HttpDnsErrorEventArgs>? Error;

    /// <summary>
    /// 解析终结点的域名：未过期的缓存直接使用，否则向网关查询 A（及 AAAA）记录。
    /// 全部网关失败时抛出 <see cref="HttpRequestException"/>。
    /// </summary>
    public async ValueTask<HttpDnsResolution> ResolveAsync(DnsEndPoint endpoint, CancellationToken cancellationToken = default)
    {
        var host = endpoint.Host.ToLowerInvariant();
        var ipv4 = endpoint.AddressFamily != AddressFamily.InterNetworkV6
            ? LookupAsync(host, AddressFamily.InterNetwork, cancellationToken)
            : Task.FromResult<IReadOnlyList<IPAddress>>([]);
        var ipv6 = endpoint.AddressFamily != AddressFamily.InterNetwork
            ? LookupAsync(host, AddressFamily.InterNetworkV6, cancellationToken)
            : Task.FromResult<IReadOnlyList<IPAddress>>([]);
        try
        {
            await Task.WhenAll(ipv4, ipv6).ConfigureAwait(false);
        }
        catch when (!cancellationToken.IsCancellationRequested && (ipv4.IsCompletedSuccessfully || ipv6.IsCompletedSuccessfully))
        {
            // One family failed on every gateway (already reported); the other one still answers.
        }
        var resolution = _state.Resolve(
            endpoint,
            ipv4.IsCompletedSuccessfully ? ipv4.Result : [],
            ipv6.IsCompletedSuccessfully ? ipv6.Result : [],
            endpoint.AddressFamily == AddressFamily.InterNetworkV6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
        if (resolution.Count > 0)
            _firstChoices[endpoint] = resolution[0];
        return resolution;
    }

    /// <summary>按连接健康状况排列系统解析得到的地址。</summary>
    public HttpDnsResolution PrepareSystemAddresses(DnsEndPoint endpoint, IPAddress[] addresses)
    {
        return _state.Resolve(
            endpoint,
            addresses.Where(address => address.AddressFamily == AddressFamily.InterNetwork).ToArray(),
            addresses.Where(address => address.AddressFamily == AddressFamily.InterNetworkV6).ToArray(),
            endpoint.AddressFamily == AddressFamily.InterNetworkV6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
    }

    /// <summary>
    /// 记录一次 TCP 连接的结果，用于之后的地址排序；<paramref name="reportMetrics"/> 为 true 时同时交给数据上报。
    /// </summary>
    public void ReportConnectionResult(DnsEndPoint endpoint, IPAddress address, TimeSpan elapsed, Exception? exception, bool reportMetrics)
    {
        var end = Environment.TickCount64;
        var metrics = new HttpDnsRequestMetrics
        {
            Domain = endpoint.Host,
            RemoteIp = address.ToString(),
            RemotePort = (ushort)endpoint.Port,
            ConnectStartMs = end - (long)elapsed.TotalMilliseconds,
            ConnectEndMs = end,
            ResponseStartMs = end,
            ResponseEndMs = end,
            ErrorPhase = exception is null ? null : HttpDnsErrorPhase.Tcp,
            ErrorCode = (exception as SocketException)?.SocketErrorCode.ToString(),
            ErrorMessage = exception?.Message,
        };
        _state.Record(metrics);
        if (!reportMetrics || Volatile.Read(ref _disposed) != 0)
            return;

        // A success counts as a failover when an earlier attempt for the endpoint failed or when
        // it went to another address than the first one HttpDNS offered.
        var failover = exception is null
            && (_failingOver.TryRemove(endpoint, out _)
                || (_firstChoices.TryGetValue(endpoint, out var first) && !first.Equals(address)));
        if (exception is not null)
            _failingOver[endpoint] = 0;
        _monitor.Record(metrics, failover);
        if (_monitor.BatchReady && _flushSignal.CurrentCount == 0)
        {
            try
            {
                _flushSignal.Release();
            }
            catch (SemaphoreFullException)
            {
            }
        }
    }

    /// <summary>停止上报循环，发出剩余的样本，并释放自行创建的 HttpClient。</summary>
    public async ValueTask DisposeAsync()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
            return;
        _disposeSource.Cancel();
        try
        {
            await _monitorLoop.ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
        if (_monitor.CanReport)
            await RunMonitorStepAsync("MonitorFlush", _monitor.ReportEndpoint, _monitor.FlushAsync, CancellationToken.None).ConfigureAwait(false);
        foreach (var client in _clients)
            client.Dispose();
        if (_ownsHttpClient)
            _httpClient.Dispose();
        _disposeSource.Dispose();
    }

    private async Task<IReadOnlyList<IPAddress>> LookupAsync(string host, AddressFamily family, CancellationToken token)
    {
        var key = (host, family);
        if (_cache.TryGetValue(key, out var cached) && cached.Deadline > Environment.TickCount64)
            return cached.Addresses;

        var failures = new List<Exception>();
        var start = Volatile.Read(ref _gatewayIndex);
        for (var i = 0; i < _clients.Length; i++)
        {
            var index = (start + i) % _clients.Length;
            try
            {
                var result = await _clients[index].ResolveAsync(host, family, token).ConfigureAwait(false);
                // The gateway that answered is asked first next time.
                Volatile.Write(ref _gatewayIndex, index);
                var ttl = _options.FixedTimeToLive ?? result.TimeToLive;
                Store(key, new CacheEntry(result.Addresses, Environment.TickCount64 + (long)ttl.TotalMilliseconds));
                return result.Addresses;
            }
            catch (Exception exception) when (exception is not ArgumentException && !token.IsCancellationRequested)
            {
                failures.Add(exception);
                OnError("Resolve", exception, host, _options.Gateways[index]);
            }
        }
        throw new HttpRequestException($"全部 HTTPDNS 网关解析 {host}（{family}）失败。", new AggregateException(failures));
    }

    private void Store((string, AddressFamily) key, CacheEntry entry)
    {
        if (_cache.Count >= _options.CacheCapacity && !_cache.ContainsKey(key))
        {
            var now = Environment.TickCount64;
            foreach (var item in _cache.Where(item => item.Value.Deadline <= now))
                _cache.TryRemove(item.Key, out _);
            // Still full: the entry closest to expiry makes room.
            if (_cache.Count >= _options.CacheCapacity)
                _cache.TryRemove(_cache.MinBy(item => item.Value.Deadline).Key, out _);
        }
        _cache[key] = entry;
    }

    private async Task MonitorLoopAsync(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            if (Environment.TickCount64 >= _monitor.RefreshDeadline)
                await RunMonitorStepAsync("MonitorRefresh", _monitor.SamplingEndpoint, _monitor.RefreshSamplingAsync, token).ConfigureAwait(false);

            // Waits for the flush interval, or less when a full batch is waiting.
            using (var wake = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                await Task.WhenAny(Task.Delay(_monitor.FlushInterval, wake.Token), _flushSignal.WaitAsync(wake.Token)).ConfigureAwait(false);
                wake.Cancel();
            }
            if (!token.IsCancellationRequested)
                await RunMonitorStepAsync("MonitorFlush", _monitor.ReportEndpoint, _monitor.FlushAsync, token).ConfigureAwait(false);
        }
    }

    private async Task RunMonitorStepAsync(string operation, Uri endpoint, Func<CancellationToken, Task> step, CancellationToken token)
    {
        try
        {
            await step(token).ConfigureAwait(false);
        }
        catch (Exception exception) when (!token.IsCancellationRequested)
        {
            OnError(operation, exception, null, endpoint);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private void OnError(string operation, Exception exception, string? domain, Uri? gateway) =>
        Error?.Invoke(this, new HttpDnsErrorEventArgs(operation, exception, domain, gateway));

    private sealed record CacheEntry(IReadOnlyList<IPAddress> Addresses, long Deadline);
}
