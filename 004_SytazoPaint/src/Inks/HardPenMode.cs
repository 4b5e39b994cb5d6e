/*
 * Pen mode for the hard pen: it creates HardPenDynamicInk without curve fitting and turns finished
 * ink into a slide element, keeping the dynamic ink's id when it is not blank.
 */
using System.Windows;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 硬笔模式.
    /// </summary>
    public class HardPenMode : PenMode
    {
        protected internal override void AddInkIntoSlide(DynamicInk dynamicInk)
        {
            var ink = dynamicInk.AsStatic();
            if (!string.IsNullOrWhiteSpace(dynamicInk.InkId))
                ((IIdDefinition) ink).SetId(dynamicInk.InkId);
            CurrentSlide.Add(ink);

            InsertAddingOperation(ink);
        }

        protected override DynamicInk CreateDynamicInk()
        {
            return new HardPenDynamicInk(CurrentSlide, State) {DrawingAttributes = {FitToCurve = false}};
        }
    }
}
