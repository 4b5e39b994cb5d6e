/*
 * Lists three arrow head sizes, ordered Large, Medium, then Small.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Figures
{
    public enum ArrowHeadSize
    {
        Large,
        Medium,
        Small
    }
}
