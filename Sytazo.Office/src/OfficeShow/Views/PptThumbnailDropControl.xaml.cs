/*
 * Drop target for dragged slide thumbnails. On drop it disposes the drag thumbnail and, from its
 * OnDisposed callback, parses the dropped text as a page number. It then asks the
 * OperatingViewModel in DataContext to go to that page, following the same steps as the operation
 * window's ink area drop handler.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Office.OfficeShow.ViewModel;
using Sytazo.Windows.Internal;

namespace Sytazo.Office.OfficeShow.Views
{
    /// <summary>
    /// PptThumbnailDropControl.xaml 的交互逻辑
    /// </summary>
    public partial class PptThumbnailDropControl : UserControl
    {
        public PptThumbnailDropControl()
        {
            InitializeComponent();
        }

        private void PptThumbnailDropControl_OnDrop(object sender, DragEventArgs e)
        {
            var disposableExension = DragDropExtension.GetThumbnail(e.Data);
            if (disposableExension != null)
            {
                disposableExension.OnDisposed += delegate(Rect rect)
                {
                    var droppedText = e.Data.GetData(DataFormats.Text);
                    if (droppedText != null)
                    {
                        HandleThumbnailDrop(droppedText);
                    }
                };
                disposableExension.Dispose();
            }

        }

        private void HandleThumbnailDrop(object droppedText)
        {
            int index;
            // Non-numeric text, or a DataContext that is not an OperatingViewModel, leaves the
            // current page unchanged.
            if (int.TryParse((string)droppedText, out index))
            {
                var vm = this.DataContext as OperatingViewModel;
                if (vm != null)
                {
                    vm.GotoPptPageByIndex(index);
                }
            }
        }
    }
}
