using Sytazo.Net.HttpServices.Filters;

namespace Sytazo.Net.HttpServices;

/// <summary>
/// 服务配置：Host 是接口地址的前缀（以 / 结尾），请求过滤器在每个请求发出前依次运行。
/// </summary>
public class HttpServiceConfiguration
{
    public string? Host { get; set; }

    public IList<IHttpRequestMessageFilter>? HttpRequestMessageFilterList { get; set; }
}
