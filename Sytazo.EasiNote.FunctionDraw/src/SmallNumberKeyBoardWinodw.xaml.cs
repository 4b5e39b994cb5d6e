/*
 * Modal keypad that builds a number in ATextBox from the buttons' Tag values. OK accepts the text
 * only if it parses as a number; it then stores the value as an invariant-culture string in
 * InputExpress and closes. Otherwise a message is shown and the window stays open. Cancel closes
 * without setting InputExpress.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.Windows;

namespace Sytazo.EasiNote.FunctionDraw
{
    /// <summary>
    /// SmallNumberKeyBoardWinodw.xaml 的交互逻辑
    /// </summary>
    public partial class SmallNumberKeyBoardWinodw : Window
    {
        public string InputExpress { get; set; }

        public SmallNumberKeyBoardWinodw()
        {
            InitializeComponent();
        }

        private void NumButton_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }
            var text = this.ATextBox.Text;
            // Each button appends its Tag, so the digits and the decimal point come from the XAML
            // Tag values, not from the button captions.
            text += button.Tag;
            this.ATextBox.Text = text;
            e.Handled = true;
        }

        private void OkBtn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var value = Convert.ToDouble(this.ATextBox.Text);
                this.InputExpress = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                this.Close();
            }
            catch (Exception exception)
            {
                // Failed parsing leaves the window open with the text kept, so the user can
                // correct it.
                ServiceManager.DialogService.Show(Lang.Get("Lang.FunctionDraw.IsNotNumber"));
                return;
            }
            e.Handled = true;
        }

        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.Close();
        }

        private void ClearBtn_OnClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.ATextBox.Text = "";
        }
    }
}
