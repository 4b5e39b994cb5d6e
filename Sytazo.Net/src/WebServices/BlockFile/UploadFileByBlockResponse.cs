using System.Text.Json.Serialization;
using Sytazo.Net.Http;

namespace Sytazo.Net.WebServices.BlockFile;

/// <summary>
/// 分块上传的结果：合并成功时带回保存的文件名与服务器算出的 MD5。
/// </summary>
public class UploadFileByBlockResponse : HttpJsonResponse
{
    [JsonPropertyName("key")]
    public string Key { get; set; }

    [JsonPropertyName("hash")]
    public string Hash { get; set; }
}
