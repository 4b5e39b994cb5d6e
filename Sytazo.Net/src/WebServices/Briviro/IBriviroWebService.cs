using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Sytazo.Net.WebServices.Briviro
{
    /// <summary>
    /// Contract for usage analytics with no implementation here. The EnqueueEvent overloads only
    /// queue an event, so nothing reaches the server until ReportEventAsync is called.
    /// StartRecordingEventTime and EndRecordingEventTime take the same eventId, so the two calls of
    /// one timing are matched by that Id. CacheEvent keeps the current queue locally.
    /// ReportErrorAsync takes a single message string and is separate from the event queue. The
    /// interface has no access modifier, so it is internal to its assembly.
    /// </summary>
    interface IBriviroWebService
    {
        /// <summary>
        /// Add event to queue, the events in queue will report to server when server calls ReportEvents method.
        /// </summary>
        /// <param name="eventId">The Id of the event. Id need be defined when product being created.</param>
        void EnqueueEvent(string eventId);

        /// <summary>
        /// Add event to queue, the event will calculate as a value struc.
        /// </summary>
        /// <param name="eventId">The Id of the user interactve events. Id need be defined when product being created.</param>
        void EnqueueEvent(string eventId, string eventValue);

        /// <summary>
        /// Add event to queue, the events in queue will report to server when server calls ReportEvents method.
        /// </summary>
        /// <param name="eventId">The Id of the event. Id need be defined when product being created.</param>
        void EnqueueEvent(string eventId, IDictionary<string, object> eventParams);

        /// <summary>
        /// Record the timespan of event start.
        /// </summary>
        /// <param name="eventId">The Id of the user interactve events. Id need be defined when product being created.</param>
        void StartRecordingEventTime(string eventId);

        /// <summary>
        /// Record the timespan from EndRecordingEventTime called to StartRecordingEventTime called.
        /// </summary>
        /// <param name="eventId">The Id of the user interactve events. Id need be defined when product being created.</param>
        void EndRecordingEventTime(string eventId);

        /// <summary>
        /// Cache current queue events to local.
        /// </summary>
        void CacheEvent();

        /// <summary>
        /// Report events to server.
        /// </summary>
        Task ReportEventAsync();

        /// <summary>
        /// Report error to server
        /// </summary>
        Task ReportErrorAsync(string errorMsg);
    }
}
