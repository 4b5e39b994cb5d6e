/*
 * The self-referencing constraint ties an extensible type to its own extension collection.
 */
namespace Sytazo.Paint.Framework
{
    public interface IExtensible<T> where T : IExtensible<T>
    {
        ExtensionCollection<T> Extensions { get; }
    }
}
