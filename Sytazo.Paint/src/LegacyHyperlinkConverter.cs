/*
 * Converts links between the in-app Hyperlink, which is addressed by a URI-like string, and the
 * typed link classes of Sytazo.Storage.Standard. The swaction protocol carries app actions in the
 * form type?key=value, and these map to SlideJumpLink, InsertElementLink and OpenToolLink. The
 * http, https and file protocols become HttpLink and FileLink. Any other protocol or action type
 * gives null when converting to the storage form.
 */
using System.IO;
using Sytazo.Storage.Standard;
using Path = System.IO.Path;

namespace Sytazo.Paint;

public static class LegacyHyperlinkConverter
{
    public static Sytazo.Storage.Standard.Hyperlink ConvertToLegacy(Hyperlink hyperlink)
    {
        if (hyperlink.Protocol == "swaction")
        {
            // Only the type and the value are used and the key is discarded, so SlideJump?Foo=3
            // still becomes a SlideJumpLink with value 3.
            var (str, _, value) = ExtractSwaction(hyperlink);
            return StringToHyperlink(str, value);
        }

        return HyperlinkToStorageHyperlink(hyperlink);
    }

    private static Sytazo.Storage.Standard.Hyperlink HyperlinkToStorageHyperlink(Hyperlink hyperlink)
        => hyperlink.Protocol switch {
            "http" => new HttpLink(ExtractWebUrl(hyperlink)),
            "https" => new HttpLink(ExtractWebUrl(hyperlink)),
            "file" => new FileLink(ExtractFilePath(hyperlink)),
            _ => null
        };

    /// <summary>
    /// str is null when ExtractSwaction rejects its input; null matches no constant, so it falls
    /// through to the discard and gives null.
    /// </summary>
    private static Sytazo.Storage.Standard.Hyperlink StringToHyperlink(string str, string value = "")
        => str switch {
            "SlideJump" => new SlideJumpLink(value),
            "InsertElement" => new InsertElementLink(value),
            "OpenTool" => new OpenToolLink(value),
            _ => null,
        };

    public static Hyperlink ConvertFromLegacy(Sytazo.Storage.Standard.Hyperlink hyperlink)
    {
        switch (hyperlink)
        {
            case SlideJumpLink slideJumpLink:
                return new Hyperlink($"swaction://SlideJump?SlideId={slideJumpLink.SlideId}");
            case OpenToolLink openToolLink:
                return new Hyperlink($"swaction://OpenTool?Name={openToolLink.Name}");
            case InsertElementLink insertElementLink:
                return new Hyperlink($"swaction://InsertElement?Name={insertElementLink.Name}");
            case HttpLink httpLink:
                // The stored URL is used unchanged, so it carries its own http or https scheme.
                return new Hyperlink(httpLink.Url);
            case FileLink fileLink:
                return new Hyperlink($"file://{fileLink.FilePath}");
            default:
                return default;
        }
    }

    private static (string, string, string) ExtractSwaction(Hyperlink hyperlink)
    {
        var contentPart = hyperlink.GetContentPart();
        if (string.IsNullOrWhiteSpace(contentPart))
            return default;

        var headIndex = contentPart.IndexOf('?');
        // Rejects content that has no '?' or ends in '?', so the body is never empty; only the
        // first '?' splits the content.
        if (headIndex < 0 || headIndex >= contentPart.Length - 1)
        {
            return default;
        }

        var type = contentPart[..headIndex];
        var body = contentPart[(headIndex + 1)..];

        var bodyParamIndex = body.IndexOf('=');
        if (bodyParamIndex < 0 || bodyParamIndex >= body.Length - 1)
        {
            return default;
        }

        // Only the first '=' splits the body, so Name=a=b gives key Name and value a=b. For
        // example, SlideJump?SlideId=7 gives (SlideJump, SlideId, 7).
        var bodyParamKey = body[..bodyParamIndex];
        var bodyParamValue = body[(bodyParamIndex + 1)..];

        return (type, bodyParamKey, bodyParamValue);
    }

    private static string ExtractFilePath(Hyperlink hyperlink)
    {
        var contentPart = hyperlink.GetContentPart();
        if (contentPart.Length > 0)
        {
            // On Windows the volume separator is ':', so /C:/docs/a.txt loses its leading '/' and
            // becomes C:/docs/a.txt, while /share/a.txt has no ':' and is kept.
            if (contentPart.IndexOf(Path.VolumeSeparatorChar) >= 0 && contentPart[0] == Path.AltDirectorySeparatorChar)
            {
                contentPart = contentPart[1..];
            }
            return contentPart;
        }

        return "";
    }

    private static string ExtractWebUrl(Hyperlink hyperlink)
    {
        // The hyperlink's ToString() result is used directly as the URL, rather than its content
        // part.
        return hyperlink.ToString();
    }
}
