/*
 * Contract for loading message types from an assembly and producing a message instance for an
 * integer id.
 */
using System.Reflection;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessageLoader
    {
        int TryLoad(Assembly assembly);
        int Load(Assembly assembly);

        IMessage GetMessage(int id);
        bool TryGetMessage(int id, out IMessage message);
    }
}
