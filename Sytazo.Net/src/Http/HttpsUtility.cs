using System.Net;

namespace Sytazo.Net.Http;

internal static class HttpsUtility
{
    /// <summary>
    /// HTTPS 地址在用 HttpWebRequest 请求之前打开 TLS 1.2/1.3。
    /// </summary>
    public static void SetSecurity(string url)
    {
        if (url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
        }
    }
}
