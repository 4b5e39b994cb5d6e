/*
 * An input mode that places one new rich text box where the pointer goes down, focuses and selects
 * it, and then returns to the default mode. While the mode is on, the slide and board show an
 * I-beam cursor, which is cleared when it switches off.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Sytazo.Paint.Histories;

namespace Sytazo.Paint.Texts
{
    public class MiniBarTextMode : Mode
    {
        protected override void OnDeviceDown(DeviceEventArgs e)
        {
            // A press is ignored while any rich text on the slide is being transformed, and also
            // when it is a touch for which TextModeCommonFunction.IsHitTextElement is true.
            if (CurrentSlide.Elements.OfType<RichTextElement>().Any(text => text.IsTransforming))
                return;

            if (e.IsTouch && TextModeCommonFunction.IsHitTextElement())
                return;
            
            ImportTextToSlide(e);
            OnSwitchToDefault(this, new EventArgs());
        }

        private void ImportTextToSlide(DeviceEventArgs e)
        {
            var defaultFontSize = 64;
            var tex = new RichTextElement();
            (tex as RichTextElement).Text.FontSize = defaultFontSize;
            var mousePoint = e.Position;
            // The new element's transform starts at identity, so translating it by the pointer
            // position puts its top-left corner at that point.
            var transform = new System.Windows.Vector(mousePoint.X, mousePoint.Y);
            (tex as RichTextElement).Transform(new Sytazo.Windows.Controls.TransformDelta() { Translation = transform });
            // The element is made editable before SetFocus is called, because SetFocus does
            // nothing unless IsEditable is true.
            this.CurrentSlide.Add(tex);
            (tex as RichTextElement).IsEditable = true;
            (tex as RichTextElement).SetFocus();
            
            CurrentSlide.Select(new IElement[] { tex} );
        }

        protected override void OnSwitchOn()
        {
            if (CurrentSlide != null)
                CurrentSlide.Cursor = Cursors.IBeam;
            if (AttachedBoard != null)
                AttachedBoard.Cursor = Cursors.IBeam;

        }

        protected override void OnSwitchOff()
        {
            if (CurrentSlide != null)
                CurrentSlide.Cursor = null;
            if (AttachedBoard != null)
                AttachedBoard.Cursor = null;

        }
    }
}
