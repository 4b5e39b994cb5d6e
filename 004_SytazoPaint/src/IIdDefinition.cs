/*
 * An id that can be read, plus a separate setter that requires a non-null id.
 */
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    public interface IIdDefinition
    {
        string Id { get; }
        void SetId([NotNull] string id);
    }
}
