/*
 * Uses the JSON serialization of the whole message as its body. FromBinary deserializes a fresh
 * instance of the runtime type and copies each public property with a matching name onto this
 * object, so subclasses only need to declare properties.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Sytazo.Pipe.Protocol
{
    [DataContract]
    public abstract class JsonBodyMessage : IMessage
    {
        public virtual byte[] ToBinary()
        {
            return JsonUtility.Serialize(this);
        }

        public virtual void FromBinary(byte[] data)
        {
            var message = JsonUtility.Deserialize(GetType(), data);
            GetType().GetProperties().ToList().ForEach(p =>
            {
                foreach (var prop in message.GetType().GetProperties().Where(prop => p.Name == prop.Name))
                {
                    p.SetValue(this, prop.GetValue(message, null), null);
                }
            });
        }
    }
}
