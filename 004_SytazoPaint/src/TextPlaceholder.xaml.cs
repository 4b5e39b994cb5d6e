/*
 * Code-behind whose constructor only loads the control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Sytazo.Paint
{
    /// <summary>
    /// TextPlaceholder.xaml 的交互逻辑
    /// </summary>
    public partial class TextPlaceholder : UserControl
    {
        public TextPlaceholder()
        {
            InitializeComponent();
        }
    }
}
