/*
 * Thumbnail list control whose layout and list live in its XAML; the code only loads that markup.
 */
using System.Windows.Controls;
using Sytazo.Windows.Internal;

namespace Sytazo.Office.OfficeShow.Views
{
    /// <summary>
    /// PptThumbnailControl.xaml 的交互逻辑
    /// </summary>
    public partial class PptThumbnailControl : UserControl
    {
        public PptThumbnailControl()
        {
            InitializeComponent();
        }
    }
}
