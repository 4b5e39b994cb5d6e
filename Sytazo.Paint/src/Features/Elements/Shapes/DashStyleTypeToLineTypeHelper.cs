using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// Gives the saved <see cref="LineType"/> for a dash style and the two arrow ends; it is read
/// back by <see cref="ShapeBase"/>, which maps each LineType to its dash array and arrows.
/// </summary>
internal static class DashStyleTypeToLineTypeHelper
{
    public static LineType GetLineType(DashStyleType dashStyleType, ArrowType startArrow, ArrowType endArrow)
    {
        var lineType = dashStyleType switch
        {
            DashStyleType.None => LineType.None,
            DashStyleType.Dash or DashStyleType.Dot => LineType.Dash,
            DashStyleType.DashDot => LineType.DotDash,
            DashStyleType.LargeDash => LineType.LongDash,
            _ => LineType.Normal,
        };
        bool start = startArrow == ArrowType.Arrow;
        bool end = endArrow == ArrowType.Arrow;
        if (!start && !end)
        {
            return lineType;
        }

        bool solid = lineType is LineType.Normal or LineType.None;
        return (start, end) switch
        {
            (true, true) => solid ? LineType.DoubleArrow : LineType.DoubleDotArrow,
            (true, false) => solid ? LineType.StartArrow : LineType.StartDotArrow,
            _ => solid ? LineType.EndArrow : LineType.EndDotArrow,
        };
    }
}
