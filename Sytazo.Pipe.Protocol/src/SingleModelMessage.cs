/*
 * Serializes one model object as the JSON body; subclasses supply GetModel and SetModel, and
 * FromBinary hands SetModel a newly deserialized model.
 */
using Sytazo.Pipe.Protocol.Message.Model;

namespace Sytazo.Pipe.Protocol
{
    public abstract class SingleModelMessage<T> : IMessage
        where T : IBasicMessageModel
    {
        protected abstract T GetModel();

        protected abstract void SetModel(T value);

        public byte[] ToBinary()
        {
            return JsonUtility.Serialize(GetModel());
        }

        public void FromBinary(byte[] data)
        {
            SetModel(JsonUtility.Deserialize<T>(data));
        }
    }
}
