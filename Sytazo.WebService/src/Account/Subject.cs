/*
 * Serializable subject entry whose id and name map to the keys subjectId and subjectName.
 */
using System.Runtime.Serialization;

namespace Sytazo.WebService.Account
{
    [DataContract]
    public class Subject
    {
        [DataMember(Name = "subjectId")] 
        public string SubjectId { get; set; }
        
        [DataMember(Name = "subjectName")] 
        public string SubjectName { get; set; }

        public Subject(string id, string name)
        {
            SubjectId = id;
            SubjectName = name;
        }
    }
}
