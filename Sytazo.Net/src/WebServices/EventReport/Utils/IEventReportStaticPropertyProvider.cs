/*
 * Supplies a read-only session id string for event reports.
 */
namespace Sytazo.Net.WebServices.EventReport.Utils;

public interface IEventReportStaticPropertyProvider
{
    string SessionId { get; }
}
