/*
 * URI scheme prefixes, each ending in "://", for base64, app, file, id, HTTP and HTTPS values.
 */
namespace Sytazo.Storage.Standard;
/// <summary>
/// 包含静态成员数据，用于填充URI前缀
/// </summary>
public static class UriContext
{
    public const string Base64Prefix = "base64://";
    public const string AppPrefix = "app://";
    public const string FilePrefix = "file://";
    public const string IdPrefix = "id://";
    public const string HttpPrefix = "http://";
    public const string HttpsPrefix = "https://";
}
