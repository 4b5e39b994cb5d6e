/*
 * Checks that GetLineType maps a dashed line with an arrow at only one end to the dot-arrow type
 * of that end. A start arrow gives StartDotArrow and an end arrow gives EndDotArrow.
 */
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Framework;
using Xunit;

namespace Sytazo.Paint.Tests
{
    public class DashStyleTypeToLineTypeHelperTests
    {
        [Fact]
        public void ADashedLineWithOneArrowIsSavedAsTheDotArrowOfThatEnd()
        {
            Assert.Equal(LineType.StartDotArrow, DashStyleTypeToLineTypeHelper.GetLineType(DashStyleType.Dash, ArrowType.Arrow, ArrowType.None));
            Assert.Equal(LineType.EndDotArrow, DashStyleTypeToLineTypeHelper.GetLineType(DashStyleType.Dash, ArrowType.None, ArrowType.Arrow));
        }
    }
}
