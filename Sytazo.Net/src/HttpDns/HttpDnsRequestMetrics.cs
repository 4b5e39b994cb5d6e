namespace Sytazo.Net.HttpDns;

/// <summary>记录一次真实 HTTP 请求在建连、TLS 和响应阶段的质量指标。</summary>
public sealed record HttpDnsRequestMetrics
{
    /// <summary>配置或响应所属域名。</summary>
    public string Domain { get; init; } = string.Empty;

    /// <summary>配置已连接或计划连接的远端 IP。</summary>
    public string RemoteIp { get; init; } = string.Empty;

    /// <summary>配置已连接或计划连接的远端端口。</summary>
    public ushort RemotePort { get; init; }

    /// <summary>配置建立 TCP 连接的起始单调时间（毫秒）。</summary>
    public long ConnectStartMs { get; init; }

    /// <summary>配置建立 TCP 连接的结束单调时间（毫秒）。</summary>
    public long ConnectEndMs { get; init; }

    /// <summary>配置安全层握手的起始单调时间（毫秒）；无安全层时为 null。</summary>
    public long? TlsStartMs { get; init; }

    /// <summary>配置安全层握手的结束单调时间（毫秒）；无安全层时为 null。</summary>
    public long? TlsEndMs { get; init; }

    /// <summary>读取首个响应字节的开始单调时间。</summary>
    public long ResponseStartMs { get; init; }

    /// <summary>完成响应读取的单调时间。</summary>
    public long ResponseEndMs { get; init; }

    /// <summary>实际写入的请求字节数。</summary>
    public long BytesSent { get; init; }

    /// <summary>实际接收的响应字节数。</summary>
    public long BytesReceived { get; init; }

    /// <summary>可选的失败阶段；成功时为 null。</summary>
    public HttpDnsErrorPhase? ErrorPhase { get; init; }

    /// <summary>可选的结构化失败原因。</summary>
    public string? ErrorCode { get; init; }

    /// <summary>可选的失败信息。</summary>
    public string? ErrorMessage { get; init; }
}
