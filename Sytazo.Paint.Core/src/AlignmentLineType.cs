/*
 * Enumerates the kinds of alignment guide lines, including grid-based variants.
 */
namespace Sytazo.Paint
{
    public enum AlignmentLineType
    {
        Default,
        Boundary,
        Center,
        Grid,
        GridBoundary,
        GridCenter
    }
}
