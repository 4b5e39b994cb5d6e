/*
 * An extension that is told when it is attached to or detached from an owner.
 */
namespace Sytazo.Paint
{
    public interface IExtension<in T> where T : IExtensible<T>
    {
        void Attached(T owner);
        void Detached(T owner);
    }
}
