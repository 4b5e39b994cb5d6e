using System.Text.Json;

namespace Sytazo.Net.Http;

/// <summary>
/// JSON 请求：非 GET 时把自身的公开属性（System.Text.Json 规则）作为请求体，响应体解析为 <typeparamref name="TResponse"/>。
/// </summary>
public class HttpJsonRequest<TResponse> : HttpRequest where TResponse : HttpJsonResponse, new()
{
    public HttpJsonRequest(string api) : base(api)
    {
    }

    public override string ContentType => "application/json; charset=utf-8";

    public override byte[] GetRequestData() => JsonSerializer.SerializeToUtf8Bytes(this, GetType());
}
