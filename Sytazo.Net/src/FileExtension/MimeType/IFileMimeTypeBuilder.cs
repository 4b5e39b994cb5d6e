/*
 * Exposes a byte level and tries to produce a MIME type string for a file path.
 */
namespace Sytazo.Net.FileExtension.MimeType;

public interface IFileMimeTypeBuilder
{
    byte PopularLevel { get; }

    bool TryBuildFileMimeType(string filePath, out string mimeType);
}
