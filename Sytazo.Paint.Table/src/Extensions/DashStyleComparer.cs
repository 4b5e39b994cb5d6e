/*
 * Compares WPF DashStyle values by content: equal offsets plus dash arrays that are the same
 * instance or hold the same numbers in the same order.
 */
using System.Linq;
using System.Windows.Media;
using Sytazo.Paint.Table.Utils;

namespace Sytazo.Paint.Table.Extensions
{
    class DashStyleComparer : CommonEqualityComparerBase<DashStyle>
    {
        protected override bool EqualityComparer(DashStyle objectA, DashStyle objectB)
        {
            if (objectA.Offset.Equals(objectB.Offset))
            {
                if (ReferenceEquals(objectA.Dashes, objectB.Dashes))
                {
                    return true;
                }

                // One null dash array against a non-null one is unequal; two nulls already
                // returned true above.
                if (objectA.Dashes == null || objectB.Dashes == null)
                {
                    return false;
                }

                if (objectA.Dashes.SequenceEqual(objectB.Dashes))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
