/*
 * HttpDnsResult pairs resolved addresses with a cache lifetime. HttpDnsResolution wraps an address
 * list plus an optional recommended address and also acts as that list, forwarding Count, the
 * indexer and enumeration to the wrapped list.
 */
using System.Net;

namespace Sytazo.Net.HttpDns;

/// <summary>表示解析返回的地址和缓存有效期。</summary>
/// <param name="Addresses">解析得到的 IP 地址列表。</param>
/// <param name="TimeToLive">缓存有效期。</param>
public sealed record HttpDnsResult(IReadOnlyList<IPAddress> Addresses, TimeSpan TimeToLive);

/// <summary>表示 HTTPDNS 感知的解析结果及其中由 HTTPDNS 提供的可选推荐地址。</summary>
public readonly record struct HttpDnsResolution : IReadOnlyList<IPAddress>
{
    private readonly IReadOnlyList<IPAddress> _addresses;
    private readonly IPAddress? _recommendedAddress;

    /// <summary>用已解析地址和可选的 HTTPDNS 推荐地址初始化解析结果。</summary>
    public HttpDnsResolution(IReadOnlyList<IPAddress> addresses, IPAddress? recommendedAddress = null)
    {
        // Only the list is required; the recommended address may be null and is not checked
        // against the list.
        ArgumentNullException.ThrowIfNull(addresses);
        // The caller's list is kept by reference rather than copied, so later changes to it show
        // through.
        _addresses = addresses;
        _recommendedAddress = recommendedAddress;
    }

    /// <summary>获取返回地址的只读视图。</summary>
    public IReadOnlyList<IPAddress> Addresses => _addresses;

    /// <summary>获取 HTTPDNS 推荐的优先地址；可能为 null。</summary>
    public IPAddress? RecommendedAddress => _recommendedAddress;

    /// <summary>获取已解析地址的数量。</summary>
    public int Count => Addresses.Count;

    /// <summary>返回指定位置的已解析地址。</summary>
    public IPAddress this[int index] => Addresses[index];

    /// <summary>返回已解析地址的枚举器。</summary>
    public IEnumerator<IPAddress> GetEnumerator() => Addresses.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
