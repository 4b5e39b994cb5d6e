/*
 * Reports which transforms an element permits.
 */
namespace Sytazo.Paint.Framework
{
    public interface IPermittedTransform
    {
        PermittedTransforms PermittedTransform { get; }
    }
}
