namespace Sytazo.Net.HttpDns;

/// <summary>HttpDNS 的 HTTPS IP 网关。运营商可能劫持域名访问，优先使用 HTTPS IP。</summary>
public static class HttpDnsGateways
{
    /// <summary>阿里云 HTTPS 网关。</summary>
    public const string Aliyun = "https://203.0.113.10/";

    /// <summary>腾讯云 HTTPS 网关。</summary>
    public const string Tencent = "https://203.0.113.11/";

    /// <summary>Azure 新加坡 HTTPS 网关。</summary>
    public const string Singapore = "https://203.0.113.12/";

    /// <summary>Azure 美国西部 HTTPS 网关。</summary>
    public const string WestUs = "https://203.0.113.13/";

    /// <summary>Azure 德国 HTTPS 网关。</summary>
    public const string Germany = "https://203.0.113.14/";

    /// <summary>
    /// Accepts only an absolute HTTPS URI with no user info, query or fragment, whose path is "/"
    /// or "/dns/resolve".
    /// </summary>
    internal static Uri Normalize(Uri gateway, string parameterName)
    {
        if (gateway is null ||
            !gateway.IsAbsoluteUri ||
            gateway.Scheme != Uri.UriSchemeHttps ||
            gateway.UserInfo.Length != 0 ||
            gateway.Query.Length != 0 ||
            gateway.Fragment.Length != 0 ||
            gateway.AbsolutePath != "/" && gateway.AbsolutePath != "/dns/resolve")
        {
            throw new ArgumentException(
                "网关必须为 HTTPS 根地址或 /dns/resolve 地址，不能包含用户名、查询参数或片段。",
                parameterName);
        }

        // Both accepted paths reduce to scheme, host and port plus "/", so "/dns/resolve" and the
        // root form compare equal after this.
        return new Uri(gateway.GetLeftPart(UriPartial.Authority) + "/");
    }
}
