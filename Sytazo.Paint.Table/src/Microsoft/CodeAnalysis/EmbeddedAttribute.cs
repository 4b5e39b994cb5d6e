namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Empty marker attribute, sealed so no other attribute derives from it.
    /// </summary>
    sealed partial class EmbeddedAttribute : System.Attribute
    {
    }
}
