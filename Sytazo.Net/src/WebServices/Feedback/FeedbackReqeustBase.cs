using System;
using System.Runtime.Serialization;
using Sytazo.Net.Http;

namespace Sytazo.Net.WebServices.Feedback;

[DataContract]
internal class FeedbackReqeustBase : RestfulRequest
{
    /// <summary>
    /// Milliseconds since 1970 UTC, formatted without decimals and padded to at
    /// least 13 digits.
    /// </summary>
    public FeedbackReqeustBase()
    {
        Timestamp = (DateTime.UtcNow - new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds.ToString("0000000000000");
    }

    // ReSharper disable once InconsistentNaming
    [RestfulMember(Name = "timestamp")]
    public string Timestamp { get; set; }

    // ReSharper disable once InconsistentNaming
    [RestfulMember(Name = "authId")]
    public string AuthId { get; set; }
}
