/*
 * Declares a single callback, OnCloned, which receives an integer seed value.
 */
namespace Sytazo.Paint
{
    public interface IExtensionCloneable
    {
        void OnCloned(int seed);
    }
}
