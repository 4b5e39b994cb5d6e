/*
 * Accepts MIME type builders through a setter and returns a MIME type string for a path.
 */
namespace Sytazo.Net.FileExtension.MimeType;

public interface IFileMimeTypeFactory
{
    void SetFileMimeTypeBuilder(IFileMimeTypeBuilder mimeTypeBuilder);

    string BuildFileMimeType(string filePath);
}
