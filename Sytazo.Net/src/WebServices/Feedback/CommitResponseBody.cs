/*
 * Marks the reply to a feedback commit as a data-contract response body.
 */
using System.Runtime.Serialization;

namespace Sytazo.Net.WebServices.Feedback
{
    [DataContract]
    internal class CommitResponseBody : ResponseBody
    {
    }
}
