/*
 * Builds the GET request for the list of stages and their subjects. It carries the caller's token
 * and a millisecond timestamp.
 */
using System;
using System.Runtime.Serialization;
using Sytazo.Pipe.Http;

namespace Sytazo.WebService.Account
{
    [Reqeust("subjects", ReqeustType.Get, ApiPrefix = "/api/v1/")]
    [DataContract]
    class GetSubjectsRequest : AccountGetRequestBase<GetSubjectsBody>
    {
        public GetSubjectsRequest(string tokenId)
        {
            // The timestamp is fixed here, once per request object, and is not refreshed later.
            Body = new GetSubjectsBody()
            {
                TokenId = tokenId,
                TimeSpan = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds)
                    .ToString(System.Globalization.CultureInfo.InvariantCulture)
            };
        }
    }

    [DataContract]
    class GetSubjectsBody : AccountRequestBody
    {
        [DataMember(Name = "tokenId")]
        public string TokenId { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeSpan { get; set; }
    }
}
