using System.Windows.Controls.Primitives;

namespace Sytazo.Windows.Controls
{
    /// <summary>
    /// A toggle button of the image-button family; it is shown with the ToggleButton style.
    /// </summary>
    public class ToggleImageButton : ToggleButton
    {
        static ToggleImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleImageButton), new FrameworkPropertyMetadata(typeof(ToggleButton)));
        }
    }
}
