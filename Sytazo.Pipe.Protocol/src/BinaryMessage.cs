/*
 * Lets a subclass supply its payload bytes directly; ToBinary and FromBinary forward to GetBinary
 * and SetBinary with no framing added.
 */
namespace Sytazo.Pipe.Protocol
{
    public abstract class BinaryMessage : IMessage
    {
        protected abstract byte[] GetBinary();
        protected abstract void SetBinary(byte[] value);

        public byte[] ToBinary()
        {
            return GetBinary();
        }

        public void FromBinary(byte[] data)
        {
            SetBinary(data);
        }
    }
}
