namespace Sytazo.Storage.Standard;

/// <summary>
///     存储中的资源地址。编码形式为前缀加值，例如 "id://3" 或 "file://C:\a.png"
/// </summary>
public abstract class Uri
{
    private readonly string _prefix;

    /// <summary>
    /// A value that already carries this kind's prefix is stored without it, so "id://3" and "3"
    /// give the same IdUri.
    /// </summary>
    protected Uri(string prefix, string value)
    {
        _prefix = prefix;
        Value = value != null && value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
            ? value.Substring(prefix.Length)
            : value;
    }

    /// <summary>
    ///     去掉前缀后的值：文件路径、引用 Id 或程序地址
    /// </summary>
    public string Value { get; }

    public string Encode()
    {
        return _prefix + Value;
    }

    public override string ToString()
    {
        return Encode();
    }

    /// <summary>
    /// Returns null when the text has no known prefix. Web addresses are kept whole as an AppUri.
    /// </summary>
    public static Uri Create(string value)
    {
        if (string.IsNullOrEmpty(value)) return null;
        if (value.StartsWith(UriContext.IdPrefix, StringComparison.OrdinalIgnoreCase)) return new IdUri(value);
        if (value.StartsWith(UriContext.FilePrefix, StringComparison.OrdinalIgnoreCase)) return new FileUri(value);
        if (value.StartsWith(UriContext.AppPrefix, StringComparison.OrdinalIgnoreCase)) return new AppUri(value);
        if (value.StartsWith(UriContext.HttpPrefix, StringComparison.OrdinalIgnoreCase) ||
            value.StartsWith(UriContext.HttpsPrefix, StringComparison.OrdinalIgnoreCase))
            return new AppUri(value);
        return null;
    }

    /// <summary>
    /// A local file becomes a FileUri; anything else is kept as an AppUri.
    /// </summary>
    public static implicit operator Uri(System.Uri uri)
    {
        if (uri == null) return null;
        return uri.IsAbsoluteUri && uri.IsFile ? new FileUri(uri.LocalPath) : new AppUri(uri.OriginalString);
    }

    public static implicit operator System.Uri(Uri uri)
    {
        return uri == null ? null : new System.Uri(uri.Value, UriKind.RelativeOrAbsolute);
    }
}

/// <summary>
///     本地文件
/// </summary>
public class FileUri : Uri
{
    public FileUri(string path) : base(UriContext.FilePrefix, path)
    {
    }
}

/// <summary>
///     文档内资源的引用 Id，由 <see cref="IReferenceManager"/> 解析为文件
/// </summary>
public class IdUri : Uri
{
    public IdUri(string id) : base(UriContext.IdPrefix, id)
    {
    }
}

/// <summary>
///     程序或网络资源的地址
/// </summary>
public class AppUri : Uri
{
    public AppUri(string uri) : base(UriContext.AppPrefix, uri)
    {
    }
}
