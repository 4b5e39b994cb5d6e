/*
 * Carries a child message's raw bytes behind this message's own JSON-serialized fields. ToBinary
 * writes the JSON as a length-prefixed block and then appends the child bytes. FromBinary reads
 * the prefixed block back into the properties and takes all remaining bytes as the child data.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace Sytazo.Pipe.Protocol
{
    [DataContract]
    public abstract class FatherMessage : IMessage
    {
        public byte[] ClildMessageData { get; private set; }

        protected FatherMessage(byte[] childMessageData)
        {
            ClildMessageData = childMessageData;
        }

        protected virtual byte[] GetSelfData() { return JsonUtility.Serialize(this); }

        protected virtual void SetSelftData(byte[] data)
        {
            // The JSON is deserialized into a temporary instance of the runtime type, and each
            // public property with a matching name is copied onto this object so the existing
            // instance is filled in place.
            var message = JsonUtility.Deserialize(GetType(), data);

            GetType().GetProperties().ToList().ForEach(p =>
            {
                foreach (var prop in message.GetType().GetProperties().Where(prop => p.Name == prop.Name))
                {
                    p.SetValue(this, prop.GetValue(message, null), null);
                }
            });
        }

        public byte[] ToBinary()
        {
            var builder = new BytesBuilder();
            builder.AppendWithLength(GetSelfData());
            builder.Append(ClildMessageData);
            return builder.ToBytes();
        }

        public void FromBinary(byte[] data)
        {
            var reader = new BytesReader(data);
            var selfData = reader.ReadBytesByLength();

            SetSelftData(selfData);
            // This runs after SetSelftData, so the child bytes come from the rest of the frame
            // rather than from the JSON copy.
            ClildMessageData = reader.ReadBytes();
        }
    }
}
