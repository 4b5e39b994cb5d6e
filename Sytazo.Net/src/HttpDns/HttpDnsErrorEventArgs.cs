namespace Sytazo.Net.HttpDns;

/// <summary>描述 HttpDNS 适配层捕获的非致命异常。</summary>
/// <param name="operation">发生异常的内部操作名称。</param>
/// <param name="exception">原始异常。</param>
/// <param name="domain">相关域名（如有）。</param>
/// <param name="gateway">相关网关（如有）。</param>
public sealed class HttpDnsErrorEventArgs(
    string operation,
    Exception exception,
    string? domain = null,
    Uri? gateway = null) : EventArgs
{
    /// <summary>发生异常的内部操作名称。</summary>
    public string Operation { get; } = operation;

    /// <summary>原始异常。</summary>
    public Exception Exception { get; } = exception;

    /// <summary>相关域名（如有）。</summary>
    public string? Domain { get; } = domain;

    /// <summary>相关网关（如有）。</summary>
    public Uri? Gateway { get; } = gateway;
}
