/*
 * Code-behind for the eraser cursor view; XAML child content is assigned to its Image property.
 */
using System.Windows.Markup;

namespace Sytazo.Paint.Resources
{

    /// <summary>
    /// EraserView.xaml 的交互逻辑
    /// </summary>
    [ContentProperty(nameof(EraserView.Image))]
    public partial class EraserView
    {
        public EraserView()
        {
            InitializeComponent();
        }

    }
}
