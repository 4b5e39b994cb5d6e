/*
 * Settings a user has on the server: a display name plus the ids and names of a stage and a
 * subject.
 */
using System.Runtime.Serialization;

namespace Sytazo.WebService.Account
{
    [DataContract]
    public class UserSettingInfo
    {
        [DataMember(Name = "cnName")] 
        public string UserName { get; set; }

        /// <summary>
        ///     统一的学段Id
        /// </summary>
        [DataMember(Name = "stageId")]
        public string Stage { get; set; }

        /// <summary>
        /// Stage and Subject hold ids, while the readable names arrive separately in stageName and
        /// subjectName.
        /// </summary>
        [DataMember(Name = "stageName")]
        public string StageName { get; set; }

        /// <summary>
        ///     统一学科id
        /// </summary>
        [DataMember(Name = "subjectId")]
        public string Subject { get; set; }

        [DataMember(Name = "subjectName")]
        public string SubjectName { get; set; }
    }
}
