/*
 * Code-behind for a 3D cone figure; its constructor only loads the content defined in the matching
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Figure3Ds {
	/// <summary>
	/// Cone.xaml 的交互逻辑
	/// </summary>
	public partial class Cone : Figure3D
    {
        public Cone()
        {
            InitializeComponent();
        }
    }
}
