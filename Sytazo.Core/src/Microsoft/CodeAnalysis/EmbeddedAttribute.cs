using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// When applied to a symbol the presence of this attribute should be interpreted as if the
    /// annotated symbol was effectively re-declared into the referring assembly (so long as that
    /// symbol did not exist in the referring assembly).  This allows a library to be embedded into
    /// an assembly automatically, without forcing consumers of the assembly to see any details of
    /// the embedding.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
        /// <summary>
        /// The constructor takes no arguments and the class holds no state, so the attribute's
        /// presence on a symbol carries its entire meaning.
        /// </summary>
        public EmbeddedAttribute()
        {
        }
    }
}
