/*
 * The data-contract base type that every feedback response body derives from.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace Sytazo.Net.WebServices.Feedback;

[DataContract]
internal abstract class ResponseBody
{
}
