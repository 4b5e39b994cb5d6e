/*
 * Maps device releases to slide navigation: a non-touch release always advances, while a touch
 * release goes by its vertical movement since the press.
 */
namespace Sytazo.Paint.Presentation
{
    public class PresentationMode : Mode
    {
        private SlidePoint _downPosition;
        internal override void DeviceDown(DeviceEventArgs e)
        {
            _downPosition = e.Position;
        }

        internal override void DeviceUp(DeviceEventArgs e)
        {
            if (!e.IsTouch)
            {
                this.AttachedBoard.GoToNextSlide();
                return;
            }
            // A positive Y change goes back a slide; zero or negative goes forward.
            if ((e.Position - _downPosition).Y > 0)
            {
                this.AttachedBoard.GoToPreviousSlide();
            }
            else
            {
                this.AttachedBoard.GoToNextSlide();
            }
        }
    }
}
