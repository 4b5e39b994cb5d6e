/*
 * Adds a settable 3D visual target to the manipulation events.
 */
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Geometry3D
{
    public interface IManipulators : IManipulator
    {
        ModelVisual3D Target { get; set; }
    }
}
