/*
 * Self-typed contract that exposes an object's collection of extensions.
 */
namespace Sytazo.Paint
{
    public interface IExtensible<T> where T : IExtensible<T>
    {
        ExtensionCollection<T> Extensions { get; }
    }
}
