/*
 * Exposes a list of unknown StorableNode children.
 */
namespace Sytazo.Storage.Standard;

internal interface IFallbackArray
{
    IList<StorableNode 
    > UnknownNode { get; }
}
