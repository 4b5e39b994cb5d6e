/*
 * Uses a self-referencing constraint: T must itself be IExtensible, and it exposes its
 * ExtensionCollection.
 */
namespace Sytazo.Paint
{
    public interface IExtensible<T>
        where T : IExtensible<T>
    {
        ExtensionCollection<T> Extensions { get; }
    }
}
