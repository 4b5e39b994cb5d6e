/*
 * Drag behavior for slide thumbnails. When the dragged item's DataContext is an ImageButton, the
 * drag preview is a new Image loaded from the button's Source at the button's current rendered
 * size and fading out when closed. The dragged data is the button's Content as text. For any other
 * DataContext, both overrides return null.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

using Sytazo.Windows.Behaviors;
using Sytazo.Windows.Controls;

using Image = System.Windows.Controls.Image;

namespace Sytazo.Office.Util
{
    class PptThumbnailDragBehavior : ItemsDragBehavior
    {
        protected override DragDropWindow CreateDragDropWindow(FrameworkElement draggedItem)
        {
            ImageButton imageThumbanil = draggedItem.DataContext as ImageButton;
            if (imageThumbanil != null)
            {
                // Source is re-read through its string form, which must parse as an absolute Uri,
                // or the Uri constructor throws.
                BitmapImage bi = new BitmapImage(new Uri(imageThumbanil.Source.ToString()));
                var width = imageThumbanil.ActualWidth;
                var height = imageThumbanil.ActualHeight;
                return new DragDropWindow(new Image { Width = width, Height = height, Source = bi }, false)
                {ClosingAnimationType = AnimationType.Fade};
            }

            return null;
        }

        protected override DataObject GetDragData(FrameworkElement draggedItem)
        {
            ImageButton imageThumbanil = draggedItem.DataContext as ImageButton;
            if (imageThumbanil != null)
            {
                // Content is converted with ToString and stored as DataFormats.Text, so a drop
                // target receives plain text.
                string pptIndex = imageThumbanil.Content.ToString();
                DataObject dragData = new DataObject();
                dragData.SetData(DataFormats.Text, pptIndex);
                return dragData;
            }

            return null;
        }
    }
}
