/*
 * Event reporting with four overloads each: an id only, a struct-constrained value, a string
 * value, or a parameter dictionary. The Immediately variants take exactly the same parameters as
 * the plain ones.
 */
namespace Sytazo.Net.WebServices.EventReport;

using System.Collections.Generic;

public interface IEventReporter
{
    void ReportEvent(string eventId);

    void ReportEvent<T>(string eventId, T eventValue) where T:struct;

    void ReportEvent(string eventId, string eventValue);

    void ReportEvent(string eventId, IDictionary<string,object> eventParams);

    void ReportEventImmediately(string eventId);

    void ReportEventImmediately<T>(string eventId, T eventValue) where T : struct;

    void ReportEventImmediately(string eventId, string eventValue);

    void ReportEventImmediately(string eventId, IDictionary<string, object> eventParams);
}
