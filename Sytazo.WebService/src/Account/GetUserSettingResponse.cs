/*
 * Reply to the settings request, with the settings object under data.
 */
using System.Runtime.Serialization;

namespace Sytazo.WebService.Account
{
    [DataContract]
    class GetUserSettingResponse : AccountResponse
    {
        [DataMember(Name = "data")]
        public UserSettingInfo Data { get; set; }
    }
}
