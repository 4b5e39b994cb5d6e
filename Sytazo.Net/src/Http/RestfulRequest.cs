using System.Reflection;
using System.Text.Json;

namespace Sytazo.Net.Http;

/// <summary>
/// REST 请求：以 POST 发送标注了 <see cref="RestfulMemberAttribute"/> 的属性，编码为 JSON 对象。
/// </summary>
public class RestfulRequest : HttpRequest
{
    public override HttpMethod Method => HttpMethod.Post;

    public override string ContentType => "application/json; charset=utf-8";

    public override byte[] GetRequestData()
    {
        var body = new Dictionary<string, object>();
        foreach (var property in GetType().GetProperties())
        {
            if (property.GetCustomAttribute<RestfulMemberAttribute>() is { } member)
            {
                body[member.Name ?? property.Name] = property.GetValue(this);
            }
        }
        return JsonSerializer.SerializeToUtf8Bytes(body);
    }
}
