/*
 * Envelope serialized as "event" and "error" lists, pairing events of one BodyEvent type with any
 * errors.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class Body<T> where T:BodyEvent
    {
        [DataMember(Name = "event")]
        public IList<T> Events;

        /// <summary>
        /// Starts empty, so the second constructor can add its one error.
        /// </summary>
        [DataMember(Name = "error")]
        public IList<Error> Errors = new List<Error>();

        public Body(IList<T> events)
        {
            Events = events;
        }

        public Body(Error error, IList<T> events)
        {
            Errors.Add(error);
            Events = events;
        }
    }
}
