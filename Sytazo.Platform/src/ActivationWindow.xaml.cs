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
		/// Confirm closes the dialog with DialogResult true, so the client activates with the serial
		/// typed in SerialTextBox; Cancel closes it without.
		/// </summary>
		private void ConfirmButtons_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void CancelButtons_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
