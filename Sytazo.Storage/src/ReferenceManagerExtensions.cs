/*
 * Lazily yields the manager's references whose Counter is above zero, in the manager's order;
 * references with a zero or negative counter are skipped.
 */
using System.Collections.Generic;

namespace Sytazo.Storage
{
    internal static class ReferenceManagerExtensions
    {
        public static IEnumerable<ReferenceInfo> EnumerateAliveReferences(this IReferenceManager manager)
        {
            foreach (var reference in manager.References)
            {
                if (reference.Counter > 0)
                    yield return reference;
            }
        }
    }
}
