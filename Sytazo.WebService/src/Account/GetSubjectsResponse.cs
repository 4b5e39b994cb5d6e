/*
 * Reply to the subjects request. Data holds stages, each listing its subjects under subjectVos.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sytazo.WebService.Account
{
    [DataContract]
    class GetSubjectsResponse : AccountResponse
    {
        [DataMember(Name = "data")]
        public IList<Stage> Data { get; set; }
    }
}
