/*
 * Lets an implementer report, read-only, whether it has been fully erased.
 */
namespace Sytazo.Paint.Inks
{
    public interface IFullyErasedSupport
    {
        bool IsFullyErased { get; }
    }
}
