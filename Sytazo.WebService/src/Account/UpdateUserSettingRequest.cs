/*
 * Builds the POST that saves a user's display name, stage and subject for the given resource id
 * and token. It is stamped with the current Unix time in milliseconds.
 */
using System;
using System.Runtime.Serialization;
using Sytazo.Pipe.Http;

namespace Sytazo.WebService.Account
{
    [Reqeust("users/updateUser", ReqeustType.Post, ApiPrefix = "/api/v1/")]
    [DataContract]
    class UpdateUserSettingRequest : AccountRequestBase<UpdateUserSettingBody>
    {
        /// <summary>
        /// stageId and subjectId are copied as given into keys of the same names. resourceId goes
        /// under the lower-case key "resourceid".
        /// </summary>
        public UpdateUserSettingRequest(string resourceId, string tokenId, string cnName, string stageId, string subjectId)
        {
            Body = new UpdateUserSettingBody
            {
                CnName = cnName,
                StageId = stageId,
                TokenId = tokenId,
                SubjectId = subjectId,
                ResourceId = resourceId,
                TimeSpan = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds)
                    .ToString(System.Globalization.CultureInfo.InvariantCulture)
            };
        }
    }

    class UpdateUserSettingBody : AccountRequestBody
    {
        /// <summary>
        /// The lower-case key here differs from the camel-case keys that follow.
        /// </summary>
        [DataMember(Name = "resourceid")]
        public string ResourceId { get; set; }

        [DataMember(Name = "tokenId")]
        public string TokenId { get; set; }

        [DataMember(Name = "timeStamp")]
        public string TimeSpan { get; set; }

        [DataMember(Name = "cnName")]
        public string CnName { get; set; }

        [DataMember(Name = "stageId")]
        public string StageId { get; set; }

        [DataMember(Name = "subjectId")]
        public string SubjectId { get; set; }
    }
}
