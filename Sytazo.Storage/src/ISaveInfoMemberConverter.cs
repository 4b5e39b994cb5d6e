/*
 * Converts a node into a member value, which may be null.
 */
namespace Sytazo.Storage;

public interface ISaveInfoMemberConverter
{
    public object? Convert(StorableNode node);
}
