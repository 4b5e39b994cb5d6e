using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Sytazo.Storage.Standard;

/// <summary>
///     动作定义
/// </summary>
public abstract class ActionType : IStorableType
{
    public string Encode()
    {
        // Null property values become empty strings. ToDictionary throws if two marked properties
        // share a parameter name.
        var parameters = GetType().GetProperties()
            .Where(p => p.IsDefined(typeof(ActionParameterAttribute), false)).ToDictionary(
                p => p.GetCustomAttribute<ActionParameterAttribute>().Name,
                p => Convert.ToString(p.GetValue(this, null), System.Globalization.CultureInfo.InvariantCulture));
        // The runtime class must carry ActionTypeAttribute, otherwise GetCustomAttribute returns
        // null and this line throws.
        var key = GetType().GetCustomAttribute<ActionTypeAttribute>().Key;
        var basePath = "swaction://" + key;
        if (!parameters.Any()) return basePath;

        // Values are joined unescaped in the order reflection returns the properties, which is why
        // FileLink and HttpLink expose escaping wrapper properties.
        var query = "";
        foreach (var parameter in parameters)
            if (string.IsNullOrEmpty(query))
                query += parameter.Key + "=" + parameter.Value;
            else
                query += "&" + parameter.Key + "=" + parameter.Value;

        return basePath + "?" + query;
    }

    public static string DecodeName(string value)
    {
        var match = new Regex("swaction://(?'Name'[^\\?]+)").Match(value);
        return match.Success ? match.Groups["Name"].Value : string.Empty;
    }

    public StorableNode Deparse()
    {
        return new StorableNode
        {
            Value = Encode()
        };
    }

    public void Parse(StorableNode node)
    {
        // The scheme part is never taken as a key because a key must be followed by '='. A value
        // needs at least one character, so slideId= with nothing after it is skipped and the
        // property keeps its current value. The action key is not checked against this type.
        foreach (Match match in new Regex("(?'Key'[a-zA-Z0-9]+?)=(?'Value'[^&]+)").Matches(node.StringValue))
        {
            var propertyInfo = GetType().GetProperties().FirstOrDefault(p =>
            {
                var parameter = p.GetCustomAttribute<ActionParameterAttribute>();
                return parameter != null && parameter.Name == match.Groups["Key"].Value;
            });
            // Unknown keys are ignored. The raw string is assigned, so marked properties must be
            // string-typed.
            propertyInfo?.SetValue(this, match.Groups["Value"].Value);
        }
    }
}

/// <summary>
///     动作类型特性
/// </summary>
public class ActionTypeAttribute : Attribute
{
    /// <param name="key">动作 URL Scheme</param>
    public ActionTypeAttribute(string key)
    {
        Key = key;
    }

    public string Key { get; set; }
}

/// <summary>
///     动作参数特性
/// </summary>
public class ActionParameterAttribute : Attribute
{
    /// <param name="name">参数名</param>
    public ActionParameterAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; set; }
}

public abstract class Hyperlink : ActionType
{
}

[ActionType("File")]
public class FileLink : Hyperlink
{
    public FileLink()
    {
    }

    public FileLink(string filePath)
    {
        FilePath = filePath;
    }

    /// <summary>
    /// Stored with '%' and '&amp;' escaped so they cannot break the action query string; Parse
    /// assigns through this setter, which unescapes it back into FilePath.
    /// </summary>
    [ActionParameter("filePath")]
    public string EscapedFilePath
    {
        // Example: C:\a&b.png is written as C:\a%26b.png, and the setter turns it back into
        // C:\a&b.png.
        get => FilePath?.Replace("%", "%25").Replace("&", "%26");
        set => FilePath = System.Uri.UnescapeDataString(value);
    }

    public string FilePath { get; set; }
}

[ActionType("SlideJump")]
public class SlideJumpLink : Hyperlink
{
    public SlideJumpLink()
    {
    }

    public SlideJumpLink(string slideId)
    {
        SlideId = slideId;
    }

    [ActionParameter("slideId")] public string SlideId { get; set; }
}

[ActionType("Http")]
public class HttpLink : Hyperlink
{
    public HttpLink()
    {
    }

    public HttpLink(string url)
    {
        Url = url;
    }

    [ActionParameter("url")]
    public string EscapedUrl
    {
        get => System.Uri.EscapeDataString(Url ?? string.Empty);
        set => Url = System.Uri.UnescapeDataString(value);
    }

    public string Url { get; set; }
}

[ActionType("OpenTool")]
public class OpenToolLink : Hyperlink
{
    public OpenToolLink()
    {
    }

    public OpenToolLink(string name)
    {
        Name = name;
    }

    [ActionParameter("Name")] public string Name { get; set; }
}

[ActionType("InsertElement")]
public class InsertElementLink : Hyperlink
{
    public InsertElementLink()
    {
    }

    public InsertElementLink(string name)
    {
        Name = name;
    }

    [ActionParameter("Name")] public string Name { get; set; }
}
