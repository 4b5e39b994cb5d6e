using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Sytazo.DordaVan.Automation;

namespace Sytazo.DordaVan.Controls
{
    /// <summary>
    /// 允许取消选中
    /// </summary>
    public class RadioCheckButton : RadioButton
    {
        static RadioCheckButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( RadioCheckButton ),
                new FrameworkPropertyMetadata( typeof( RadioCheckButton ) ) );
        }

        public RadioCheckButton()
        {
            PreviewMouseDown += RadioCheckButton_PreviewMouseDown;
            Checked += RadioCheckButton_Checked;
            AddHandler( MouseLeftButtonUpEvent, new MouseButtonEventHandler( RadioCheckButton_MouseLeftButtonUp ), true );
        }

        private void RadioCheckButton_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            // A press that ended without a click gets its check state back.
            if( _originCheckState )
            {
                _originCheckState = false;
                SetCurrentValue( IsCheckedProperty, true );
            }
        }

        private bool _originCheckState;

        private void RadioCheckButton_Checked( object sender, RoutedEventArgs e )
        {
            // The normal click re-checks a button that was checked at press time, so this undoes
            // it and resets the flag. Later checks then stand.
            if( _originCheckState )
            {
                SetCurrentValue( IsCheckedProperty, false );
                _originCheckState = false;
            }
        }

        private void RadioCheckButton_PreviewMouseDown( object sender, MouseButtonEventArgs e )
        {
            // Records whether the button was checked before this left press and clears it at once.
            // Pressing an unchecked button leaves it checked.
            _originCheckState = e.ChangedButton == MouseButton.Left && IsChecked == true;
            if( _originCheckState )
            {
                SetCurrentValue( IsCheckedProperty, false );
            }
        }
    }
}
