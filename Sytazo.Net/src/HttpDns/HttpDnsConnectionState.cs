/*
 * Keeps TCP connect health per remote address and port, plus the last address that connected
 * cleanly for each host and port, and uses both to order freshly resolved addresses. Record folds
 * one request's metrics into the health entry, then stores, refreshes or drops that host's
 * remembered address. Resolve reads both dictionaries: it scores each candidate address,
 * stable-sorts each address family, and interleaves the two families starting with the preferred
 * one. The health map is bounded by evicting in insertion order, and the success map by purging
 * expired entries when it is full.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;

namespace Sytazo.Net.HttpDns;

/// <summary>Tracks TCP connection health and caches previously successful destinations by host and port.</summary>
internal sealed partial class HttpDnsConnectionState
{
    const int WindowSize = 20;

    private static TimeSpan InitialProbeDelay => TimeSpan.FromSeconds(30);
    /// <summary>
    /// Remembered addresses expire this long after the recording call, measured on
    /// Environment.TickCount64.
    /// </summary>
    private static TimeSpan SuccessLifetime => TimeSpan.FromMinutes(5);

    private readonly ConcurrentDictionary<TcpEndpoint, HealthState> _health = new();
    /// <summary>
    /// An endpoint is queued when it is newly added to _health, so eviction drops the
    /// oldest-inserted entry, however recently it was updated.
    /// </summary>
    private readonly ConcurrentQueue<TcpEndpoint> _healthInsertionOrder = new();
    private readonly ConcurrentDictionary<HostEndpoint, Success> _successes = new();
    private readonly int _healthCapacity;
    private readonly int _historyCapacity;

    internal HttpDnsConnectionState(int healthCapacity, int historyCapacity)
    {
        _healthCapacity = healthCapacity;
        _historyCapacity = historyCapacity;
    }

    internal void Record(HttpDnsRequestMetrics metric)
    {
        // An end before the start would give a negative latency, so such metrics are ignored
        // entirely.
        if (metric.ConnectEndMs < metric.ConnectStartMs)
            return;
        var address = IPAddress.Parse(metric.RemoteIp);
        var endpoint = new TcpEndpoint(address, metric.RemotePort);
        // Only a TCP-phase error counts as a failed sample; errors in other phases still record a
        // successful connect with its latency.
        var sample = new TcpSample(metric.ErrorPhase != HttpDnsErrorPhase.Tcp, metric.ConnectEndMs - metric.ConnectStartMs);
        var now = Environment.TickCount64;
        var added = false;
        // TryUpdate succeeds only if the stored state is still the one read, so a concurrent
        // Record retries on the newer state instead of overwriting its sample; a lost TryAdd race
        // falls into the update branch on the next pass.
        while (true)
        {
            if (_health.TryGetValue(endpoint, out var current))
            {
                if (_health.TryUpdate(endpoint, Update(current, sample, now), current))
                    break;
            }
            else if (_health.TryAdd(endpoint, Update(HealthState.Empty, sample, now)))
            {
                added = true;
                break;
            }
        }

        if (added)
        {
            _healthInsertionOrder.Enqueue(endpoint);
            // With capacity 2, holding A and B, adding C makes the count 3, so A is dequeued and
            // removed, leaving B and C.
            while (_health.Count > _healthCapacity && _healthInsertionOrder.TryDequeue(out var removedEndpoint))
                _health.TryRemove(removedEndpoint, out _);
        }

        var hostEndpoint = new HostEndpoint(metric.Domain.ToLowerInvariant(), metric.RemotePort);
        if (!sample.IsSuccess)
        {
            // Only a failure of the remembered address itself forgets it; a failure on another
            // address of the same host leaves it in place.
            if (_successes.TryGetValue(hostEndpoint, out var success) && success.Address.Equals(address))
                RemoveSuccess(hostEndpoint, success);
            return;
        }

        // A connect that succeeded before a later-phase error neither refreshes nor removes the
        // remembered address.
        if (metric.ErrorPhase is not null)
            return;

        // A host already present is always overwritten; a new host is stored only if purging
        // expired entries frees room.
        if (_successes.Count >= _historyCapacity && !_successes.ContainsKey(hostEndpoint))
        {
            foreach (var item in _successes)
            {
                if (item.Value.Deadline <= now)
                    RemoveSuccess(item.Key, item.Value);
            }

            if (_successes.Count >= _historyCapacity)
                return;
        }

        _successes[hostEndpoint] = new(address, now + (long)SuccessLifetime.TotalMilliseconds);
    }

    internal HttpDnsResolution Resolve(DnsEndPoint endpoint, IReadOnlyList<IPAddress> ipv4Addresses, IReadOnlyList<IPAddress> ipv6Addresses, AddressFamily preferredFamily)
    {
        if (ipv4Addresses.Count + ipv6Addresses.Count == 0)
            return new(Array.Empty<IPAddress>(), null);

        var now = Environment.TickCount64;
        var previous = GetPreviousAddress(endpoint, now);
        // A remembered address counts only if it is among the addresses just resolved.
        if (previous is not null && !ipv4Addresses.Contains(previous) && !ipv6Addresses.Contains(previous))
            previous = null;
        // Lists under 128 entries are scored in stack memory; longer ones use a heap array.
        Span<AddressScore> ipv4Scores = ipv4Addresses.Count < 128 ? stackalloc AddressScore[ipv4Addresses.Count] : new AddressScore[ipv4Addresses.Count];
        Score(endpoint.Port, ipv4Addresses, ipv4Scores, previous, now);
        Sort(ipv4Scores);
        Span<AddressScore> ipv6Scores = ipv6Addresses.Count < 128 ? stackalloc AddressScore[ipv6Addresses.Count] : new AddressScore[ipv6Addresses.Count];
        Score(endpoint.Port, ipv6Addresses, ipv6Scores, previous, now);
        Sort(ipv6Scores);
        if (previous is not null)
            preferredFamily = previous.AddressFamily;
        // When only one family is present and sorting kept its order, the caller's list is
        // returned without allocating.
        if (ipv6Scores.IsEmpty && IsOriginalOrder(ipv4Scores))
            return new(ipv4Addresses, previous);
        if (ipv4Scores.IsEmpty && IsOriginalOrder(ipv6Scores))
            return new(ipv6Addresses, previous);

        var ordered = new IPAddress[ipv4Scores.Length + ipv6Scores.Length];
        var index = 0;
        // The lists alternate, one address at a time: preferring IPv4 with v4 [a, b, c] and v6 [x]
        // gives a, x, b, c.
        for (var i = 0; i < Math.Max(ipv4Scores.Length, ipv6Scores.Length); i++)
        {
            if (preferredFamily == AddressFamily.InterNetworkV6)
            {
                if (i < ipv6Scores.Length)
                    ordered[index++] = ipv6Addresses[ipv6Scores[i].AddressIndex];
                if (i < ipv4Scores.Length)
                    ordered[index++] = ipv4Addresses[ipv4Scores[i].AddressIndex];
            }
            else
            {
                if (i < ipv4Scores.Length)
                    ordered[index++] = ipv4Addresses[ipv4Scores[i].AddressIndex];
                if (i < ipv6Scores.Length)
                    ordered[index++] = ipv6Addresses[ipv6Scores[i].AddressIndex];
            }
        }

        return new(ordered, previous);
    }

    IPAddress? GetPreviousAddress(DnsEndPoint endpoint, long now)
    {
        var hostEndpoint = new HostEndpoint(endpoint.Host.ToLowerInvariant(), endpoint.Port);
        if (!_successes.TryGetValue(hostEndpoint, out var success))
            return null;
        if (success.Deadline <= now)
        {
            RemoveSuccess(hostEndpoint, success);
            return null;
        }

        // The address is returned only while its health entry exists and has no probe deadline; an
        // evicted or backed-off address yields null.
        return _health.TryGetValue(new(success.Address, endpoint.Port), out var health)
            && health.ProbeDeadline is null ? success.Address : null;
    }

    void Score(int port, IReadOnlyList<IPAddress> addresses, Span<AddressScore> scores, IPAddress? previous, long now)
    {
        for (var i = 0; i < addresses.Count; i++)
        {
            var address = addresses[i];
            var priority = ConnectionPriority.Unknown;
            if (_health.TryGetValue(new(address, port), out var health))
                priority = health.ProbeDeadline is null ? ConnectionPriority.Healthy : health.ProbeDeadline.Value <= now ? ConnectionPriority.ProbeReady : ConnectionPriority.Backoff;
            scores[i] = new(i, priority, priority == ConnectionPriority.Healthy && address.Equals(previous));
        }
    }

    static void Sort(Span<AddressScore> scores)
    {
        // Lower enum values rank first; within one priority, the previous success moves ahead.
        static bool ComesBefore(AddressScore value, AddressScore other) =>
            value.Priority < other.Priority || (value.Priority == other.Priority && value.IsPreviousSuccess && !other.IsPreviousSuccess);

        // Insertion sort is stable, so equally scored addresses keep the resolver's order.
        for (var i = 1; i < scores.Length; i++)
        {
            var value = scores[i];
            var index = i;
            while (index > 0 && ComesBefore(value, scores[index - 1]))
            {
                scores[index] = scores[index - 1];
                index--;
            }

            scores[index] = value;
        }
    }

    void RemoveSuccess(HostEndpoint endpoint, Success success) =>
        ((ICollection<KeyValuePair<HostEndpoint, Success>>)_successes).Remove(new(endpoint, success));

    readonly record struct TcpEndpoint(IPAddress Address, int Port);
    readonly record struct HostEndpoint(string Host, int Port);
    readonly record struct AddressScore(int AddressIndex, ConnectionPriority Priority, bool IsPreviousSuccess);
    readonly record struct TcpSample(bool IsSuccess, long LatencyMs);
    /// <summary>
    /// As a record class it compares by Address and Deadline, which the conditional removal depends
    /// on.
    /// </summary>
    sealed record Success(IPAddress Address, long Deadline);

    sealed record HealthState(TcpSample[] Samples, int ConsecutiveFailures, long? ProbeDeadline, int ProbeMultiplier)
    {
        /// <summary>
        /// Starting state for an endpoint's first sample: no samples, no failures, no probe
        /// deadline, multiplier 1.
        /// </summary>
        internal static HealthState Empty { get; } = new(Array.Empty<TcpSample>(), 0, null, 1);
    }

    /// <summary>
    /// Declaration order sets the sort rank, from Healthy first to Backoff last.
    /// </summary>
    enum ConnectionPriority : byte { Healthy, Unknown, ProbeReady, Backoff }
}
