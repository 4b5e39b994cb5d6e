/*
 * A contract for a growable event collection with count, add and clear.
 */
namespace Briviro
{
    public interface IEventGroup
    {
        int Count { get; }

        void Add(BodyEvent bodyEvent);

        void Clear();
    }
}
