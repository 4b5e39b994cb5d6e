/*
 * Reports exceptions asynchronously through overloads that add, in turn, a type string, an
 * ErrorPriority and a context string.
 */
namespace Sytazo.Net.WebServices.Briviro;

public interface IErrorReporter
{
    Task ReportErrorAsync(Exception exception);

    Task ReportErrorAsync(Exception exception, string type);

    Task ReportErrorAsync(Exception exception, string type, ErrorPriority priority);

    Task ReportErrorAsync(Exception exception, string type, ErrorPriority priority, string context);

    /// <summary>
    /// Obsolete with error set to true, so any call to either attachment overload fails to compile;
    /// the message points to SundayReporter.
    /// </summary>
    [Obsolete("此方法使用可能造成误导，请使用 SundayReporter。", true)]
    Task ReportErrorWithAttachmentAsync(Exception exception, string type, ErrorPriority priority, string context, string attachmentPath);

    [Obsolete("此方法使用可能造成误导，请使用 SundayReporter。", true)]
    Task ReportErrorWithAttachmentAsync(Exception exception, string type, ErrorPriority priority,IDictionary<string,string> properties, string attachmentPath);
}
