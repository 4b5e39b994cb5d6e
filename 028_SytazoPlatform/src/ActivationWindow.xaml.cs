using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Trees;

namespace Sytazo.Platform
{
	/// <summary>
	/// ActivationWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ActivationWindow
	{
		public ActivationWindow()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Confirm and Cancel both just close the window, without setting DialogResult.
		/// </summary>
		private void ConfirmButtons_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void CancelButtons_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
