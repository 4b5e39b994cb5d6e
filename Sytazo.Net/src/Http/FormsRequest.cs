using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Sytazo.Net.Http;

/// <summary>
/// 表单请求：以 POST 发送标注了 <see cref="DataMemberAttribute"/> 的属性，编码为 application/x-www-form-urlencoded。
/// </summary>
public class FormsRequest : HttpRequest
{
    public override HttpMethod Method => HttpMethod.Post;

    public override string ContentType => "application/x-www-form-urlencoded";

    public override byte[] GetRequestData()
    {
        var fields = from property in GetType().GetProperties()
                     let member = property.GetCustomAttribute<DataMemberAttribute>()
                     where member is not null
                     select Uri.EscapeDataString(member.Name ?? property.Name) + "=" +
                            Uri.EscapeDataString(Convert.ToString(property.GetValue(this)) ?? string.Empty);
        return Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}
