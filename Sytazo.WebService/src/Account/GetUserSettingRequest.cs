/*
 * Builds the GET request for a user's settings, identified by resource id and token. It is stamped
 * with milliseconds since the Unix epoch at construction.
 */
using System;
using System.Runtime.Serialization;
using Sytazo.Pipe.Http;

namespace Sytazo.WebService.Account
{
    [Reqeust("users/subject", ReqeustType.Get, ApiPrefix = "/api/v1/")]
    [DataContract]
    class GetUserSettingRequest : AccountGetRequestBase<GetUserSettingBody>
    {
        /// <summary>
        /// The resource id comes first and the token second. Both are strings, so swapping them
        /// still compiles.
        /// </summary>
        public GetUserSettingRequest(string resourceId, string tokenId)
        {
            Body = new GetUserSettingBody()
            {
                ResourceId = resourceId,
                TokenId = tokenId,
                TimeSpan = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds)
                    .ToString(System.Globalization.CultureInfo.InvariantCulture)
            };
        }
    }

    [DataContract]
    class GetUserSettingBody : AccountRequestBody
    {
        /// <summary>
        /// This key is all lower case, "resourceid", unlike the camel-case tokenId and timeStamp
        /// beside it.
        /// </summary>
        [DataMember(Name = "resourceid")]
        public string ResourceId { get; set; }

        [DataMember(Name = "tokenId")]
        public string TokenId { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeSpan { get; set; }
    }
}
