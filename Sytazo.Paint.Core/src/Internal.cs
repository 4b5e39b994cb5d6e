/*
 * Holds one internal constant string named as a TargetedPatchingOptOut parameter.
 */
namespace Sytazo.Paint
{
    internal static class Internal
    {
        internal const string TargetedPatchingOptOutParameter = "Performance critical to inline this type of method across NGen image boundaries";
    }
}
