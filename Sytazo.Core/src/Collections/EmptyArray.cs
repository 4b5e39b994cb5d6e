/*
 * Holds one shared zero-length array per element type for reuse instead of a new allocation.
 */
namespace Sytazo.Collections
{
    public static class EmptyArray<T>
    {
        public static readonly T[] Value = new T[0];
    }
}
