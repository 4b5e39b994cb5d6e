/*
 * Serializable stage entry with an id, a name and its subjects under the subjectVos key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sytazo.WebService.Account
{
    [DataContract]
    public class Stage
    {
        [DataMember(Name = "stageId")] 
        public string StageId { get; set; }

        [DataMember(Name = "stageName")] 
        public string StageName { get; set; }

        [DataMember(Name = "subjectVos")]
        public IList<Subject> Subjects { get; set; }

        /// <summary>
        /// Subjects stays null when an instance is built with this constructor.
        /// </summary>
        public Stage(string id, string name)
        {
            StageId = id;
            StageName = name;
        }
    }
}
