/*
 * Maps a ShapeType to a new shape instance. Several types share one class and differ only in
 * initial properties: RectangleShape with or without a mark, RoundRectangleShape as a plain or
 * bubble rectangle, and LineShape as solid, dashed, or with arrows at one or both ends. Love,
 * Cloud, Bomb and Thunder share ShapeFromStream, which loads its outline from an application
 * resource keyed by the type name. Any value without a case yields null, so callers must check the
 * result.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal static class ShapesFactory
    {
        /// <summary>
        /// Each call returns a fresh instance; nothing is cached or shared between shapes.
        /// </summary>
        public static ShapeBase CreateShapeInstance(ShapeType shapeType)
        {
            switch (shapeType)
            {
                case ShapeType.Rectangle:
                    return new RectangleShape();
                case ShapeType.RectangleMark:
                    // RectangleMark is the same class as Rectangle, differing only by HasMark.
                    return new RectangleShape() { HasMark = true };
                case ShapeType.RoundRectangle:
                    return new RoundRectangleShape();
                case ShapeType.Triangle:
                    return new TriangleShape();
                case ShapeType.RightTriangle:
                    return new RightTriangleShape();
                case ShapeType.Rhomboid:
                    return new Rhomboid();
                case ShapeType.CurveRhombus:
                    return new CurveRhombus();
                case ShapeType.Rhombus:
                    return new Rhombus();
                case ShapeType.Trapezoid:
                    return new Trapezoid();
                case ShapeType.ArrowEnd:
                    return new ArrowEndShape();
                case ShapeType.ArrowStartEnd:
                    return new ArrowStartEndShape();
                case ShapeType.ArrowSwallow:
                    return new ArrowSwallowShape();
                case ShapeType.CurveArrow:
                    return new CurveArrowShape();
                case ShapeType.CircleBubble:
                    return new CircleBubbleShape();
                case ShapeType.RectangleBubble:
                    // A rectangle bubble reuses the rounded rectangle with IsBubble set, not
                    // CircleBubbleShape or BubbleShape.
                    return new RoundRectangleShape() { IsBubble = true };
                case ShapeType.Star:
                    return new StarShape();
                case ShapeType.Circle:
                    return new CircleShape();
                case ShapeType.Fan:
                    return new FanShape();
                case ShapeType.Sun:
                    return new SunShape();
                case ShapeType.Moon:
                    return new MoonShape();
                case ShapeType.Line:
                    // Every line variant sets DashStyleType explicitly; only DashLine uses Dash.
                    return new LineShape() { DashStyleType = Utils.DashStyleType.Solid };
                case ShapeType.LineArrowEnd:
                    // Arrow lines set IsArrowDash to false so the arrowheads are not dashed;
                    // StartArrow is added only for LineArrowStartEnd.
                    return new LineShape()
                    {
                        EndArrow = ArrowType.Arrow,
                        DashStyleType = Utils.DashStyleType.Solid,
                        IsArrowDash = false
                    };
                case ShapeType.LineArrowStartEnd:
                    return new LineShape()
                    {
                        EndArrow = ArrowType.Arrow,
                        StartArrow = ArrowType.Arrow,
                        DashStyleType = Utils.DashStyleType.Solid,
                        IsArrowDash = false
                    };
                case ShapeType.DashLine:
                    return new LineShape() { DashStyleType = Utils.DashStyleType.Dash };
                case ShapeType.FreeLine:
                    return new FreeLineShape();
                case ShapeType.FreeShape:
                    return new FreeShape();
                case ShapeType.Polygon:
                    return new PolygonShape();
                case ShapeType.Brace:
                    return new Brace();
                case ShapeType.Bracket:
                    return new Bracket();
                case ShapeType.Flag:
                    return new FlagShape();
                case ShapeType.Fire:
                    // Along with ShapeFromStream, Fire and Medal are the only classes here that
                    // receive the type in their constructor.
                    return new FireShape(shapeType);
                case ShapeType.SmilingFace:
                    return new SmilingFaceShape();
                case ShapeType.Medal:
                    return new MedalShape(shapeType);
                case ShapeType.Love:
                case ShapeType.Cloud:
                case ShapeType.Bomb:
                case ShapeType.Thunder:
                    // These four share one class; construction depends on an application resource
                    // keyed Geometry.<type name>, for example Geometry.Cloud, and throws when that
                    // lookup yields nothing.
                    return new ShapeFromStream(shapeType);
                case ShapeType.Bubble:
                    return new BubbleShape();
                case ShapeType.Scroll:
                    return new ScrollShape();
                case ShapeType.Banner:
                    return new BannerShape();
                case ShapeType.RotationArrow:
                    return new RotationArrowShape();
                // Unmapped types return null here instead of throwing, so the failure surfaces
                // only where the result is used.
                default:
                    return null;
            }
        }
    }
}
