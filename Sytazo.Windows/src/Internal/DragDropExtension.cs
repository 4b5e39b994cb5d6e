using System.Windows;
using Sytazo.Windows.Behaviors;

namespace Sytazo.Windows.Internal
{
    /// <summary>
    /// Carries the window that follows a drag (see ItemsDragBehavior) in the drag data, so the drop target can
    /// take it and dispose it.
    /// </summary>
    public static class DragDropExtension
    {
        private static readonly string ThumbnailFormat = typeof(DragDropWindow).FullName;

        public static void SetThumbnail(DataObject data, DragDropWindow window)
        {
            data.SetData(ThumbnailFormat, window);
        }

        /// <summary>
        /// The window that follows the drag of this data, or null when the data came from elsewhere.
        /// </summary>
        public static DragDropWindow GetThumbnail(IDataObject data)
        {
            return data.GetDataPresent(ThumbnailFormat) ? data.GetData(ThumbnailFormat) as DragDropWindow : null;
        }
    }
}
