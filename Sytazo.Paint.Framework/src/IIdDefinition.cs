/*
 * Exposes a readable Id and a SetId method whose argument is annotated as not null.
 */
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IIdDefinition
    {
        string Id { get; }

        void SetId([NotNull] string id);
    }
}
