namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Marker attribute for embedded types.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    { }
}
