/*
 * An extension callback run after cloning, given an integer seed.
 */
namespace Sytazo.Paint
{
    public interface IExtensionCloneable
    {
        void OnCloned(int seed);
    }
}
