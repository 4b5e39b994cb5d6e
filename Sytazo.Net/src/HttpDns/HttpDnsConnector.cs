/*
 * Supplies TCP connections for SocketsHttpHandler. ConnectAsync picks an address list and
 * ConnectAddressesAsync hands it to either a staggered race or a one-by-one loop; both use
 * ConnectAddressAsync, which opens one socket and reports its timing and outcome to the shared
 * HttpDnsService. IP-literal hosts skip resolution, HttpDNS answers are tried next, and system DNS
 * is the fallback when HttpDNS is off, returns nothing or throws. Service errors are re-raised
 * through the connector's own Error event. DisposeAsync does its work once and disposes the
 * service only when the connector created it.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Sytazo.Net.HttpDns;

/// <summary>
/// 为 <see cref="SocketsHttpHandler"/> 提供 HttpDNS 解析、HappyEyeballs 双栈竞速与连接指标。
/// </summary>
public sealed class HttpDnsConnector : IAsyncDisposable
{
    /// <summary>
    /// Shared by all connections: resolution, system-address preparation and connection reports all
    /// go through it.
    /// </summary>
    private readonly HttpDnsService _dnsService;
    /// <summary>
    /// True only for the options constructor, so DisposeAsync never disposes a service passed in by
    /// the caller.
    /// </summary>
    private readonly bool _ownsDnsService;
    /// <summary>
    /// Completed by the first DisposeAsync call and awaited by every call, so repeated or
    /// concurrent disposals see the same outcome. Asynchronous continuations keep waiting callers
    /// from running inline inside TrySetResult.
    /// </summary>
    private readonly TaskCompletionSource _disposeCompletion = new(
        TaskCreationOptions.RunContinuationsAsynchronously);
    /// <summary>
    /// Holds 0 until DisposeAsync starts and 1 after. It is set with CompareExchange and read with
    /// Volatile.Read in ConnectAsync.
    /// </summary>
    private int _disposeStarted;

    /// <summary>初始化连接器，并创建内部服务。</summary>
    /// <param name="options">HttpDNS 服务选项。</param>
    /// <exception cref="ArgumentNullException"><paramref name="options"/> 为空。</exception>
    public HttpDnsConnector(HttpDnsOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        _dnsService = new HttpDnsService(options);
        _ownsDnsService = true;
        // The subscription is removed in DisposeAsync on both its success and failure paths.
        _dnsService.Error += OnServiceError;
    }

    /// <summary>使用调用方提供的服务实例初始化连接器。</summary>
    /// <param name="service">HttpDNS 服务。</param>
    /// <exception cref="ArgumentNullException"><paramref name="service"/> 为空。</exception>
    public HttpDnsConnector(HttpDnsService service)
    {
        ArgumentNullException.ThrowIfNull(service);
        _dnsService = service;
        _dnsService.Error += OnServiceError;
    }

    /// <summary>获取或设置是否启用 HttpDNS；为 false 时直接使用系统解析。默认值为 true。</summary>
    public bool EnableHttpDns { get; set; } = true;

    /// <summary>获取或设置是否启用 RFC 8305 HappyEyeballs。默认值为 true。</summary>
    /// <remarks>启用后按地址顺序，约每 250 毫秒启动下一个竞速地址；
    /// 首个成功的 TCP 连接胜出，其余连接自动释放。</remarks>
    public bool EnableHappyEyeballs { get; set; } = true;

    /// <summary>HttpDNS 解析、服务内部重试或指标上报失败时引发。</summary>
    public event EventHandler<HttpDnsErrorEventArgs>? Error;

    /// <summary>
    /// Sets the spacing between race starts. With addresses A, B and C and no failures, A starts at
    /// 0 ms, B near 250 ms and C near 500 ms.
    /// </summary>
    private static TimeSpan ConnectionAttemptDelay => TimeSpan.FromMilliseconds(250);

    /// <summary>建立一条供 Handler 使用的 TCP 连接，并返回其网络流。</summary>
    /// <param name="context">SocketsHttpHandler 传入的连接上下文。</param>
    /// <param name="cancellationToken">连接取消令牌。</param>
    /// <returns>已连接的网络流；调用方拥有该流的所有权。</returns>
    /// <exception cref="ObjectDisposedException">连接器已经释放。</exception>
    /// <exception cref="HttpRequestException">全部候选地址连接失败。</exception>
    public async ValueTask<Stream> ConnectAsync(
        SocketsHttpConnectionContext context,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(context);
        // Disposal is checked only on entry; connections already in progress are not stopped by
        // it.
        if (Volatile.Read(ref _disposeStarted) != 0)
        {
            throw new ObjectDisposedException(nameof(HttpDnsConnector));
        }
        cancellationToken.ThrowIfCancellationRequested();
        DnsEndPoint endpoint = context.DnsEndPoint;

        // An IP literal needs no lookup. It becomes a one-element list, and its result is not
        // counted toward metrics.
        if (IPAddress.TryParse(endpoint.Host, out IPAddress? directAddress))
        {
            return await ConnectAddressesAsync(endpoint, new[] { directAddress }, false, cancellationToken).ConfigureAwait(false);
        }

        if (EnableHttpDns)
        {
            // The try also wraps the connection step. If every HttpDNS address fails to connect,
            // this is reported as an error and retried through system DNS, the same as a
            // resolution failure.
            try
            {
                HttpDnsResolution resolution = await _dnsService.ResolveAsync(
                    endpoint,
                    cancellationToken).ConfigureAwait(false);
                // An empty answer falls through to system DNS without raising Error.
                if (resolution.Addresses.Count > 0)
                {
                    return await ConnectAddressesAsync(
                        endpoint,
                        resolution.Addresses,
                        reportMetrics: true,
                        cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                // Caller cancellation surfaces as OperationCanceledException instead of being
                // reported and followed by a fallback lookup.
                cancellationToken.ThrowIfCancellationRequested();
                Error?.Invoke(this, new HttpDnsErrorEventArgs(
                    "HttpDnsConnect",
                    exception,
                    endpoint.Host));
            }
        }

        cancellationToken.ThrowIfCancellationRequested();
        // WaitAsync only stops the wait on cancellation, because the lookup overload used here
        // takes no token.
        IPAddress[] systemAddresses = await Dns.GetHostAddressesAsync(endpoint.Host)
            .WaitAsync(cancellationToken)
            .ConfigureAwait(false);
        // System results pass through the service before connecting, and their connections are
        // reported with reportMetrics false.
        IReadOnlyList<IPAddress> preparedAddresses = _dnsService.PrepareSystemAddresses(
            endpoint,
            systemAddresses);
        return await ConnectAddressesAsync(
            endpoint,
            preparedAddresses,
            reportMetrics: false,
            cancellationToken).ConfigureAwait(false);
    }

    private Task<Stream> ConnectAddressesAsync(
        DnsEndPoint endpoint,
        IReadOnlyList<IPAddress> addresses,
        bool reportMetrics,
        CancellationToken cancellationToken)
    {
        // EnableHappyEyeballs is read for each connection, so changing it affects later
        // connections only.
        return EnableHappyEyeballs
            ? ConnectUsingHappyEyeballsAsync(endpoint, addresses, reportMetrics, cancellationToken)
            : ConnectSequentiallyAsync(endpoint, addresses, reportMetrics, cancellationToken);
    }

    private async Task<Stream> ConnectSequentiallyAsync(
        DnsEndPoint endpoint,
        IReadOnlyList<IPAddress> addresses,
        bool reportMetrics,
        CancellationToken cancellationToken)
    {
        // Collects each address's exception so the final HttpRequestException carries all of them
        // in one AggregateException.
        var failures = new List<Exception>();
        foreach (IPAddress address in addresses)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Socket? socket = null;
            try
            {
                socket = await ConnectAddressAsync(
                    endpoint,
                    address,
                    reportMetrics,
                    cancellationToken).ConfigureAwait(false);
                return new NetworkStream(socket, ownsSocket: true);
            }
            catch (Exception exception)
            {
                // ConnectAddressAsync disposes its own socket on failure, so socket is non-null
                // here only when the NetworkStream constructor threw.
                socket?.Dispose();
                // Cancellation ends the loop instead of moving on to the next address.
                cancellationToken.ThrowIfCancellationRequested();
                failures.Add(exception);
            }
        }

        // Also reached with an empty address list, which gives an AggregateException with no inner
        // exceptions.
        throw new HttpRequestException(
            $"顺序连接 {endpoint.Host}:{endpoint.Port} 的全部地址失败：{string.Join(", ", addresses)}。",
            new AggregateException(failures));
    }

    private async Task<Stream> ConnectUsingHappyEyeballsAsync(
        DnsEndPoint endpoint,
        IReadOnlyList<IPAddress> addresses,
        bool reportMetrics,
        CancellationToken cancellationToken)
    {
        // Checked up front because, with no addresses, the race loop would exit at once with
        // neither a winner nor any failures.
        if (addresses.Count == 0)
        {
            throw new HttpRequestException(
                $"无法连接 {endpoint.Host}:{endpoint.Port}：域名解析未返回 IPv4 或 IPv6 地址。");
        }

        using CancellationTokenSource raceCancellation = CancellationTokenSource.CreateLinkedTokenSource(
            cancellationToken);
        // Holds attempts that have started but not yet been observed. The winner is removed before
        // the loop exits, so the finally block sees only the losers.
        var pending = new List<Task<Socket>>();
        var failures = new List<Exception>();
        int nextIndex = 0;
        Socket? winner = null;
        // Zero makes the first attempt due at once. After that, it holds the tick at which the
        // next address may start.
        long nextAttemptTick = 0;

        try
        {
            while (nextIndex < addresses.Count || pending.Count > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // A new attempt starts when nothing is in flight or when the 250 ms gap has
                // passed.
                if (nextIndex < addresses.Count &&
                    (pending.Count == 0 || Environment.TickCount64 >= nextAttemptTick))
                {
                    pending.Add(ConnectAddressAsync(
                        endpoint,
                        addresses[nextIndex++],
                        reportMetrics,
                        raceCancellation.Token));
                    nextAttemptTick = Environment.TickCount64 +
                        (long)ConnectionAttemptDelay.TotalMilliseconds;
                }

                Task completed;
                // While addresses remain, the wait also includes a timer that runs until
                // nextAttemptTick, so the next address can start even if no attempt finishes.
                if (nextIndex < addresses.Count)
                {
                    using CancellationTokenSource delayCancellation = CancellationTokenSource.CreateLinkedTokenSource(
                        raceCancellation.Token);
                    Task delay = Task.Delay(
                        TimeSpan.FromMilliseconds(Math.Max(
                            0,
                            nextAttemptTick - Environment.TickCount64)),
                        delayCancellation.Token);
                    var attempts = new Task[pending.Count + 1];
                    for (int index = 0; index < pending.Count; index++)
                    {
                        attempts[index] = pending[index];
                    }
                    attempts[pending.Count] = delay;
                    completed = await Task.WhenAny(attempts).ConfigureAwait(false);
                    // Cancels the timer whether or not it won, so it does not keep running after
                    // WhenAny returns.
                    delayCancellation.Cancel();
                    if (completed == delay)
                    {
                        // The timer fired first, so the loop goes back to start the next address.
                        continue;
                    }
                }
                else
                {
                    completed = await Task.WhenAny(pending).ConfigureAwait(false);
                }

                // The cast cannot fail, because the only non-socket task is the timer and that
                // case already continued.
                var attempt = (Task<Socket>)completed;
                pending.Remove(attempt);
                try
                {
                    winner = await attempt.ConfigureAwait(false);
                    break;
                }
                catch (Exception exception)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    failures.Add(exception);
                    // A failure makes the next address due at once instead of waiting out the rest
                    // of the gap. For example, if A fails at 40 ms, B starts at 40 ms instead of
                    // 250 ms.
                    nextAttemptTick = Environment.TickCount64;
                }
            }
        }
        finally
        {
            // Runs on success, total failure and cancellation alike. Cancelling the linked token
            // stops the remaining attempts, and ConnectAddressAsync skips reporting them because
            // their token is cancelled.
            raceCancellation.Cancel();
            foreach (Task<Socket> attempt in pending)
            {
                try
                {
                    // An attempt that connected before it saw cancellation yields a socket that
                    // nothing uses, so it is disposed here.
                    Socket losingSocket = await attempt.ConfigureAwait(false);
                    losingSocket.Dispose();
                }
                catch (Exception)
                {
                    // 内层 ConnectAddressAsync 已上报非取消的失败；此处只释放竞速落败的套接字。
                }
            }
        }

        // Cancellation that arrives after a winner is chosen still takes effect: the socket is
        // disposed and OperationCanceledException is thrown.
        if (cancellationToken.IsCancellationRequested)
        {
            winner?.Dispose();
            cancellationToken.ThrowIfCancellationRequested();
        }
        if (winner is null)
        {
            throw new HttpRequestException(
                $"连接 {endpoint.Host}:{endpoint.Port} 的全部地址失败：{string.Join(", ", addresses)}。",
                new AggregateException(failures));
        }

        try
        {
            // The stream owns the socket, so the caller disposes both through the stream. If
            // construction fails, the socket is disposed before the exception is rethrown.
            return new NetworkStream(winner, ownsSocket: true);
        }
        catch
        {
            winner.Dispose();
            throw;
        }
    }

    private async Task<Socket> ConnectAddressAsync(
        DnsEndPoint endpoint,
        IPAddress address,
        bool reportMetrics,
        CancellationToken token)
    {
        // The socket family follows the address, so IPv4 and IPv6 entries can race together.
        // NoDelay turns off Nagle batching.
        var socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp)
        {
            NoDelay = true
        };
        // The elapsed time is reported on success and on non-cancelled failure alike.
        var stopwatch = Stopwatch.StartNew();
        try
        {
            await socket.ConnectAsync(
                new IPEndPoint(address, endpoint.Port),
                token).ConfigureAwait(false);
            _dnsService.ReportConnectionResult(endpoint, address, stopwatch.Elapsed, null, reportMetrics);
            return socket;
        }
        catch (Exception exception)
        {
            socket.Dispose();
            // A cancelled attempt, such as a race loser, is not reported, so the service only
            // receives outcomes that ran to completion.
            if (!token.IsCancellationRequested)
            {
                _dnsService.ReportConnectionResult(
                    endpoint,
                    address,
                    stopwatch.Elapsed,
                    exception,
                    reportMetrics);
            }
            throw;
        }
    }

    private void OnServiceError(object? sender, HttpDnsErrorEventArgs error)
    {
        Error?.Invoke(this, error);
    }

    /// <summary>释放内部服务；调用方注入的服务保持开启。</summary>
    public async ValueTask DisposeAsync()
    {
        // Only the first caller performs disposal; later callers go straight to awaiting the
        // shared task.
        if (Interlocked.CompareExchange(ref _disposeStarted, 1, 0) == 0)
        {
            try
            {
                if (_ownsDnsService)
                {
                    await _dnsService.DisposeAsync().ConfigureAwait(false);
                }
                // Unsubscribing happens in both branches, so the connector stops forwarding
                // service errors even when disposal throws.
                _dnsService.Error -= OnServiceError;
                _disposeCompletion.TrySetResult();
            }
            catch (Exception exception)
            {
                _dnsService.Error -= OnServiceError;
                _disposeCompletion.TrySetException(exception);
            }
        }

        // A disposal exception is rethrown to this caller and to every later caller.
        await _disposeCompletion.Task.ConfigureAwait(false);
    }
}
