/*
 * Builds the in-progress ink for the current ink type and turns a finished one into a slide
 * element. CreateDynamicInk picks an image ink or a road ink whose stroke class follows
 * State.InkType. AddInkIntoSlide later converts that ink to a static element, keeps its id, adds
 * it to the slide and passes it to InsertAddingOperation.
 */
using System;

using Sytazo.Paint.Operations;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 意志画笔书写模式。可以手动控制箭头细节。
    /// </summary>
    public class MagicPenMode : PenMode
    {
        protected internal override void AddInkIntoSlide(DynamicInk dynamicInk)
        {
            var roadDynamicInk = dynamicInk as RoadDynamicInk;
            if (!(roadDynamicInk is null) && roadDynamicInk.StrokeType == InkType.River)
            {
                RiverStroke.IsDirectionInit = false;
            }

            // The static element takes the dynamic ink's id, so both share one id before the
            // element is added and passed to InsertAddingOperation.
            var element = dynamicInk.AsStatic();
            ((IIdDefinition)element).SetId(dynamicInk.InkId);
            CurrentSlide.Add(element);
            InsertAddingOperation(element);
        }

        protected override DynamicInk CreateDynamicInk()
        {
            if (State.InkType == InkType.Image)
            {
                var info = new ImageDynamicInk(CurrentSlide, State)
                {
                    InkId = Guid.NewGuid().ToString("N")
                };
                return info;
            }

            // Railway and River map to their own stroke classes, and every other non-image type
            // falls back to GreatwallStroke. Choosing River also clears the static
            // RiverStroke.IsDirectionInit flag, as the river branch of AddInkIntoSlide does.
            MagicStrokeInfo strokeInfo;
            switch (State.InkType)
            {
                case InkType.Railway:
                    strokeInfo = new MagicStrokeInfo(State.InkType, typeof(RailwayStroke));
                    break;
                case InkType.River:
                    strokeInfo = new MagicStrokeInfo(State.InkType, typeof(RiverStroke));
                    RiverStroke.IsDirectionInit = false;
                    break;
                default:
                    strokeInfo = new MagicStrokeInfo(State.InkType, typeof(GreatwallStroke));
                    break;
            }

            // Each new ink gets a fresh id in the N format, which is 32 hex digits with no
            // hyphens.
            return new RoadDynamicInk(CurrentSlide, State, strokeInfo)
            {
                InkId = Guid.NewGuid().ToString("N")
            };
        }
    }
}
