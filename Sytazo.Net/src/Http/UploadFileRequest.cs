namespace Sytazo.Net.Http;

/// <summary>
/// 上传文件的请求：以 POST 发送，文件表单由具体请求（字段名、文件路径）决定。
/// </summary>
public class UploadFileRequest : HttpRequest
{
    public override HttpMethod Method => HttpMethod.Post;
}
