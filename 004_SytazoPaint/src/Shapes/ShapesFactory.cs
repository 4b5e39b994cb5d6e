/*
 * Maps a ShapeType to a newly created shape object and returns null for any type without a case.
 * Several types share a class and differ only in start settings: RectangleBubble is a
 * RoundRectangleShape with IsBubble set, and three line types are LineShape with arrow or dash
 * settings. The returned object's ShapeType property is not set here.
 */
using Sytazo.Paint.Shapes.Brj;

namespace Sytazo.Paint.Shapes
{
    internal static class ShapesFactory
    {
        /// <summary>
        /// Each call builds a fresh instance, and nothing is cached.
        /// </summary>
        public static ShapeBase CreateShapeInstance(ShapeType shapeType)
        {
            switch (shapeType)
            {
                case ShapeType.Rectangle:
                    return new RectangleShape();

                case ShapeType.RoundRectangle:
                    return new RoundRectangleShape();

                case ShapeType.Triangle:
                    return new TriangleShape();

                #region 藏宝阁4月上旬自定义形状

                case ShapeType.RightTriangle:
                    return new RightTriangleShape();

                case ShapeType.Rhomboid:
                    return new Rhomboid();

                case ShapeType.Rhombus:
                    return new Rhombus();

                #endregion

                case ShapeType.Trapezoid:
                    return new Trapezoid();

                case ShapeType.ArrowEnd:
                    return new ArrowEndShape();

                case ShapeType.ArrowStartEnd:
                    return new ArrowStartEndShape();

                case ShapeType.ArrowSwallow:
                    return new ArrowSwallowShape();

                case ShapeType.CircleBubble:
                    return new CircleBubbleShape();

                case ShapeType.RectangleBubble:
                    // This uses the same class as RoundRectangle, told apart only by IsBubble.
                    return new RoundRectangleShape {IsBubble = true};

                case ShapeType.Star:
                    return new StarShape();

                case ShapeType.Circle:
                    return new CircleShape();

                case ShapeType.Line:
                    return new LineShape();

                case ShapeType.LineArrowEnd:
                    // Initializers run in order, so EndArrow is set first. The DashStyle change
                    // then runs SetDashStyle, which sets the arrow pair from the line type, so the
                    // line type decides the final arrows.
                    return new LineShape {EndArrow = ArrowType.Arrow, DashStyle = LineType.EndArrow};

                case ShapeType.LineArrowStartEnd:
                    return new LineShape
                    {
                            EndArrow = ArrowType.Arrow,
                            StartArrow = ArrowType.Arrow,
                            DashStyle = LineType.DoubleArrow
                    };

                case ShapeType.DashLine:
                    // Through SetDashStyle, Dash gives the dashed pattern with no arrows.
                    return new LineShape {DashStyle = LineType.Dash};

                case ShapeType.FreeLine:
                    return new FreeLineShape();

                case ShapeType.FreeShape:
                    return new FreeShape();

                case ShapeType.Polygon:
                    // 多边形
                    return new PolygonShape();

                #region 藏宝阁五月份新功能

                case ShapeType.Brace:
                    // 大括号
                    return new Brace();

                case ShapeType.Bracket:
                    // 中括号
                    return new Bracket();

                case ShapeType.Flag:
                    // 旗帜
                    return new FlagShape();

                #endregion

                default:
                    // Unlisted types give null, so the caller has no object to use.
                    return null;
            }
        }
    }
}
