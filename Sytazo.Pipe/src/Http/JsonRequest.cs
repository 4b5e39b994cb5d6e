/*
 * Builds the post body by serializing the request's own runtime type as JSON, so DataMember
 * properties declared on subclasses are included.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Sytazo.Pipe.Http
{
    [DataContract]
    public abstract class JsonRequest : RequestBase
    {
        public override byte[] GetRequestData()
        {
            using (var ms = new MemoryStream())
            {
                var serializer = new DataContractJsonSerializer(GetType());
                serializer.WriteObject(ms, this);
                return ms.ToArray();
            }
        }
    }
}
