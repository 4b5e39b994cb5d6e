/*
 * Exposes the ShapeBase instance behind a shape-related object.
 */
namespace Sytazo.Paint.Shapes
{
    public interface IShapeBase
    {
        ShapeBase ShapeBase { get; }
    }
}
