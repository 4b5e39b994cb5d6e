/*
 * Handlers that drag the hosting window by its caption bar or close it, found from the sender,
 * doing nothing without a window.
 */
using System.Windows;
using System.Windows.Input;

namespace Sytazo.DordaVan.Styles
{
    public partial class SimpleWindow : ResourceDictionary
    {
        private void CaptionBar_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var el = (DependencyObject)sender;
            var win = Window.GetWindow(el);
            // DragMove needs the left button held, which holds here because this runs on
            // mouse-down.
            if (win != null)
                win.DragMove();
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {
            var el = (DependencyObject)sender;
            var win = Window.GetWindow(el);
            if (win != null)
                win.Close();
        }
    }
}
