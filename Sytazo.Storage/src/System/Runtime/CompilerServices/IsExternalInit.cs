namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler looks this type up by name to support init-only setters.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
