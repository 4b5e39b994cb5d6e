/*
 * The feedback upload response, which carries the "url" field that the serializer reads from the
 * reply.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace Sytazo.Net.WebServices.Feedback;

[DataContract]
internal class UploadFileResponseBody : ResponseBody
{
    // ReSharper disable once InconsistentNaming
    [DataMember(Name = "url")]
    public string Url { get; set; }
}
