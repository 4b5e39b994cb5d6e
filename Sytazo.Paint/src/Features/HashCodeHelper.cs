/*
 * XORs the hash codes of all non-null items, starting at zero, so the order of the items does not
 * change the result.
 */
using System.Collections;
using System.Linq;

namespace Sytazo.Paint.Features
{
    public static class HashCodeHelper
    {
        public static int CombineHashCode(IEnumerable objects)
        {
            return objects.OfType<object>().Aggregate(0, (previousValue, e) => previousValue ^ e.GetHashCode());
        }
    }
}
