namespace Sytazo.Net.Http;

/// <summary>给请求类标注接口地址（相对于服务的 Host）。</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class RequestAttribute(string api) : Attribute
{
    public string Api { get; } = api;
}

/// <summary>给 <see cref="RestfulRequest"/> 的属性标注它在请求体中的字段名。</summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class RestfulMemberAttribute : Attribute
{
    public string Name { get; set; }
}
