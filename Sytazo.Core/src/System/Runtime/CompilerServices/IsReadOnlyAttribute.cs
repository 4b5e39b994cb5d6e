using System;
using System.Linq;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Allows capture of a struct's "readonly" state in metadata so that other tools and compilers can take advantage of this knowledge.
    /// </summary>
    /// <remarks>
    /// This attribute allows us to make API additions in the future that are backwards compatible with existing versions of C#.
    /// This attribute should be removed and replaced with a first class modifier ("readonly struct") at such time as C# has
    /// support for the "readonly" modifier.
    /// </remarks>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class IsReadOnlyAttribute : Attribute {}
}
