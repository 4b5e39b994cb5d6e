/*
 * Contract for splitting a byte array into a list of message entities.
 */
using System.Collections.Generic;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessageReader
    {
        IList<IMessageEntity> Read(byte[] data);
    }
}
