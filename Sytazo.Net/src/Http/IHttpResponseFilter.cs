namespace Sytazo.Net.Http;

/// <summary>
/// 响应拦截器。
/// </summary>
public interface IHttpResponseFilter
{
    /// <summary>
    /// 校验当前响应拦截器是否作用于当前请求响应结果。
    /// </summary>
    /// <param name="response">请求响应结果。</param>
    /// <returns>true 作用于当前请求响应结果，false 不作用。</returns>
    bool Match(HttpResponse response);

    /// <summary>
    /// 处理当前请求的响应结果。
    /// </summary>
    /// <param name="request">当前请求。</param>
    /// <param name="response">请求响应结果。</param>
    void Handle(HttpRequest request, HttpResponse response);
}
