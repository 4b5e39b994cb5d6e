/*
 * Routed event arguments carrying the WPF media failure exception details.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Medias
{
    public class MediaFailedArgs : RoutedEventArgs
    {
        public ExceptionEventArgs MediaExceptionEventArgs;
    }
}
