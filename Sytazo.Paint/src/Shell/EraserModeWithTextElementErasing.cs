/*
 * An eraser mode that erases ink, masks and text block elements, by returning from
 * CreateEraserHandlers three handlers built for the current slide.
 */
using System.Windows.Ink;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Input;
using Sytazo.Windows.Media;


namespace Sytazo.Paint.Shell
{
    public class EraserModeWithTextElementErasing : EraserMode
    {
        protected override EraserHandler[] CreateEraserHandlers()
        {
            return new EraserHandler[]
            {
                new InkEraserHandler(CurrentSlide),
                new MaskEraserHandler(CurrentSlide),
                new TextBlockElementEraserHandler(CurrentSlide)
            };
        }
    }
}
