/*
 * Shows an image loaded from a file path and, on request, plays a zoom-out storyboard from the
 * window resources, closing the window when it finishes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Sytazo.Office.OfficeShow.Views
{
    public partial class ThumbnailStoryBoardWin
    {
        public ThumbnailStoryBoardWin(String filepath)
        {
            InitializeComponent();
            ThumbnailImg.Source = new BitmapImage(new Uri(filepath)); 
        }

        public void ScaleToThumbnail()
        {
            try
            {
                // Scales toward the bottom-right corner when OfficePlayer.IsHorizontallyInversed
                // is true, otherwise toward the bottom-left.
                MainGrid.RenderTransformOrigin = OfficePlayer.IsHorizontallyInversed ? new Point(1, 1) : new Point(0, 1);
                var storyboard = (Storyboard) FindResource("ThumbnailZoomOutStoryboard");
                // Subscribed before Begin so that completion closes the window; exceptions, such
                // as a missing resource key, are logged instead of thrown.
                storyboard.Completed += storyboard_Completed;
                storyboard.Begin();
            }
            catch (Exception ex)
            {
                Sytazo.IO.Log.Error(ex);
            }
        }

        void storyboard_Completed(object sender, EventArgs e)
        {
            Close();
        }
    }
}
