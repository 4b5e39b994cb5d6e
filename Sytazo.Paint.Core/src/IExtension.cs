/*
 * Declares a savable extension, contravariant in its owner type, with Attached and Detached
 * callbacks.
 */
using Sytazo.Windows.Storage;

namespace Sytazo.Paint
{
    public interface IExtension<in T> : ISavable
        where T : IExtensible<T>
    {
        void Attached(T owner);
        void Detached(T owner);
    }
}
