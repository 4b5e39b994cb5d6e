/*
 * A nullable size giving an object's own aspect ratio for alignment.
 */
using System.Windows;

namespace Sytazo.Paint
{
    public interface IAlignmentSelfAspectRatio
    {
        Size? SelfAspectRatio { get; }
    }
}
