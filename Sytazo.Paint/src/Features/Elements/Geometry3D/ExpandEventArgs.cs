using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// A solid opens into its net or closes again about <see cref="Center3D"/>; the viewport fills
    /// in where that point is on the screen.
    /// </summary>
    public class ExpandEventArgs : EventArgs
    {
        public Point3D Center3D { get; set; }
        public Point Center { get; set; }
    }

    /// <inheritdoc cref="ExpandEventArgs"/>
    public class FoldEventArgs : EventArgs
    {
        public Point3D Center3D { get; set; }
        public Point Center { get; set; }
    }
}
