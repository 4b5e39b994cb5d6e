/*
 * Builds the POST body that binds a phone number or email to the account behind a token. The body
 * carries a millisecond timestamp taken when the request is constructed.
 */
using System;
using Sytazo.Pipe.Http;
using System.Runtime.Serialization;

namespace Sytazo.WebService.Account
{
    [Reqeust("users/PhoneOrEmailBind", ReqeustType.Post, ApiPrefix = "/api/v1/")]
    [DataContract]
    class BindPhoneOrEmailRequest : AccountRequestBase<BindPhoneOrEmailBody>
    {
        public BindPhoneOrEmailRequest(string tokenId, string phoneOrEmail, string validateCode, int sendType)
        {
            // TimeSpan holds whole milliseconds since the Unix epoch in UTC, cut down by the long
            // cast and written with the invariant culture. For example, 90000.7 ms becomes
            // "90000".
            Body = new BindPhoneOrEmailBody
            {
                TokenId = tokenId,
                PhoneOrEmail = phoneOrEmail,
                SendType = sendType.ToString(),
                ValidateCode = validateCode,
                TimeSpan = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds)
                    .ToString(System.Globalization.CultureInfo.InvariantCulture)
            };
        }
    }

    class BindPhoneOrEmailBody : AccountRequestBody
    {
        [DataMember(Name = "tokenId")]
        public string TokenId { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeSpan { get; set; }

        /// <summary>
        /// The phone or email travels under the key "target" and the code under "code".
        /// </summary>
        [DataMember(Name = "target")]
        public string PhoneOrEmail { get; set; }
        
        [DataMember(Name = "code")]
        public string ValidateCode { get; set; }
        
        [DataMember(Name = "sendType")]
        public string SendType { get; set; }
        
    }
}
