/*
 * Reports an error with an attachment path, keyed by a business key and a sub key, along with an
 * error type, an extra message and extra string pairs; the two overloads differ only in taking an
 * Exception or a StackTrace.
 */
namespace Sytazo.Net.WebServices.Briviro.Sunday;

using System.Diagnostics;

public interface ISundayReporter
{
    Task ReportErrorWithAttachmentAsync(
        string businessKey,
        string subKey,
        string errorType,
        string extraMessage,
        Exception exception,
        IDictionary<string, string> otherMessage,
        string attachmentPath
    );

    Task ReportErrorWithAttachmentAsync(
        string businessKey,
        string subKey,
        string errorType,
        string extraMessage,
        StackTrace stackTrace,
        IDictionary<string, string> otherMessage,
        string attachmentPath
    );
}
