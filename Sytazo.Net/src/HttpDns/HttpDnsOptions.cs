/*
 * Holds the HTTPDNS client settings as init-only properties with defaults, and Validate checks
 * them before use. Validate runs its checks in a fixed order and throws on the first failure:
 * required strings, then numeric and duration ranges, then a non-empty gateway list whose entries
 * each go through HttpDnsGateways.Normalize, and finally the two optional report endpoints.
 * Gateways falls back to a built-in list of two HTTPS addresses when none is set.
 */
namespace Sytazo.Net.HttpDns;

/// <summary>
/// 配置 HTTPDNS 客户端。
/// </summary>
public sealed class HttpDnsOptions
{
    /// <summary>
    /// Stays null until it is set or first read; the Gateways getter fills it on demand.
    /// </summary>
    private IReadOnlyList<Uri>? _gateways;

    /// <summary>配置的设备标识。</summary>
    public string DeviceId { get; init; } = string.Empty;

    /// <summary>配置的应用名称。</summary>
    public string AppName { get; init; } = string.Empty;

    /// <summary>配置的访问密钥标识。</summary>
    public string AccessKey { get; init; } = string.Empty;

    /// <summary>配置的访问密钥。</summary>
    public string Secret { get; init; } = string.Empty;

    /// <summary>配置的 HTTPDNS 网关节点。</summary>
    public IReadOnlyList<Uri> Gateways
    {
        // An unset or null value is replaced by the default list on first read, and that same list
        // instance is returned afterwards; an explicitly empty list is kept as is and rejected by
        // Validate.
        get => _gateways ??=
        [
            new Uri("https://203.0.113.1/"),
            new Uri("https://203.0.113.2/")
        ];
        init => _gateways = value;
    }

    /// <summary>配置的认证区域。</summary>
    public string Region { get; init; } = "GLOBAL";

    /// <summary>是否启用节点发现。</summary>
    public bool EnableDiscovery { get; init; } = true;

    /// <summary>是否启用数据上报。</summary>
    public bool EnableMonitoring { get; init; } = true;

    /// <summary>配置的固定缓存有效期。</summary>
    public TimeSpan? FixedTimeToLive { get; init; }

    /// <summary>配置的查询超时时间。</summary>
    public TimeSpan ResolveTimeout { get; init; } = TimeSpan.FromSeconds(5);

    /// <summary>配置的节点发现间隔。</summary>
    public TimeSpan DiscoveryInterval { get; init; } = TimeSpan.FromHours(6);

    /// <summary>配置的域名缓存容量。</summary>
    public int CacheCapacity { get; init; } = 500;

    /// <summary>配置的诊断样本容量。</summary>
    public int DiagnosisCapacity { get; init; } = 1000;

    /// <summary>配置的 TCP 历史缓存容量。</summary>
    public int ConnectionHistoryCapacity { get; init; } = 500;

    /// <summary>配置的数据上报批量大小。</summary>
    public int MonitorBatchSize { get; init; } = 50;

    /// <summary>配置的数据上报刷新间隔。</summary>
    public TimeSpan MonitorFlushInterval { get; init; } = TimeSpan.FromSeconds(30);

    /// <summary>配置的数据上报超时时间。</summary>
    public TimeSpan MonitorTimeout { get; init; } = TimeSpan.FromSeconds(2);

    /// <summary>自定义节点上报地址。</summary>
    public string? Identify { get; init; }

    /// <summary>指定固定的数据上报端点。</summary>
    public Uri? MonitorEndpoint { get; init; }

    /// <summary>指定网络质量采样上报端点。</summary>
    public Uri? SamplingEndpoint { get; init; }

    /// <summary>指定数据上报所需的 API Key。</summary>
    public string? MonitorApiKey { get; init; }

    /// <summary>验证配置是否安全可用。</summary>
    public void Validate()
    {
        // Null, empty and whitespace-only values all fail, and the property name becomes the
        // exception's parameter name.
        static void Require(string? value, string name)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException($"配置项 {name} 不能为空或仅包含空白。", name);
            }
        }

        // Bounds are inclusive, and NaN or infinity also fail. Integers and durations are compared
        // as doubles, so a ResolveTimeout of 150 ms gives 150 < 200 and throws.
        static void Range(double value, double minimum, double maximum, string name)
        {
            if (!double.IsFinite(value) || value < minimum || value > maximum)
            {
                throw new ArgumentOutOfRangeException(name, value, $"配置项 {name} 的值 {value} 超出允许范围 [{minimum}, {maximum}]。");
            }
        }

        // Checks stop at the first exception, so a later invalid setting is reported only after
        // the earlier ones are corrected.
        Require(DeviceId, nameof(DeviceId));
        Require(AppName, nameof(AppName));
        Require(AccessKey, nameof(AccessKey));
        Require(Secret, nameof(Secret));
        Require(Region, nameof(Region));
        Range(CacheCapacity, 1, 100_000, nameof(CacheCapacity));
        Range(DiagnosisCapacity, 1, 100_000, nameof(DiagnosisCapacity));
        Range(ConnectionHistoryCapacity, 1, 100_000, nameof(ConnectionHistoryCapacity));
        Range(MonitorBatchSize, 1, 1000, nameof(MonitorBatchSize));
        // Durations are compared in milliseconds: the 5 second default is 5000, which lies inside
        // [200, 10000].
        Range(ResolveTimeout.TotalMilliseconds, 200, 10_000, nameof(ResolveTimeout));
        Range(MonitorTimeout.TotalMilliseconds, 200, 30_000, nameof(MonitorTimeout));
        Range(MonitorFlushInterval.TotalMilliseconds, 1000, TimeSpan.FromMinutes(5).TotalMilliseconds, nameof(MonitorFlushInterval));
        Range(DiscoveryInterval.TotalMilliseconds, 1000, TimeSpan.FromDays(7).TotalMilliseconds, nameof(DiscoveryInterval));
        if (FixedTimeToLive.HasValue)
        {
            // Zero seconds is accepted; a negative TTL, or one over int.MaxValue seconds, throws.
            Range(FixedTimeToLive.Value.TotalSeconds, 0, int.MaxValue, nameof(FixedTimeToLive));
        }
        // Reading Gateways here loads the default list if none was set, so only an explicitly
        // empty list reaches this throw.
        if (Gateways.Count is 0)
        {
            throw new ArgumentException("Gateways 必须至少包含一个有效 HTTPS 网关。", nameof(Gateways));
        }
        foreach (var gateway in Gateways)
        {
            // 启动阶段提前剔除非法网关。
            _ = HttpDnsGateways.Normalize(gateway, nameof(Gateways));
        }
        // A null endpoint passes, since both endpoints are optional.
        ValidateEndpoint(MonitorEndpoint, nameof(MonitorEndpoint));
        ValidateEndpoint(SamplingEndpoint, nameof(SamplingEndpoint));
    }

    /// <summary>验证配置是否为绝对 HTTPS 端点。</summary>
    private static void ValidateEndpoint(Uri? value, string name)
    {
        if (value is not null && (!value.IsAbsoluteUri || value.Scheme != Uri.UriSchemeHttps || value.UserInfo.Length is not 0 || value.Fragment.Length is not 0))
        {
            throw new ArgumentException($"配置项 {name} 必须为绝对 HTTPS 地址，不能包含用户名或片段。", name);
        }
    }
}
