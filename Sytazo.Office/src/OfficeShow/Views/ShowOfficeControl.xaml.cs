/*
 * User control for showing the office document; all of its content comes from its XAML.
 */
using System.Windows.Controls;

namespace Sytazo.Office.OfficeShow.Views
{
    /// <summary>
    /// ShowOfficeControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShowOfficeControl : UserControl
    {
        public ShowOfficeControl()
        {
            InitializeComponent();
        }
    }
}
