/*
 * Error entry holding a message text and the local time of construction; Order puts context before
 * datetime in the output.
 */
using System;
using System.Runtime.Serialization;

namespace Briviro
{
    [DataContract]
    public class Error
    {
        [DataMember(Order=0,Name = "context")]
        public string Context;

        [DataMember(Order = 1, Name = "datetime")]
        public string Datetime;

        public Error(string ex)
        {
            Context = ex;
            Datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
