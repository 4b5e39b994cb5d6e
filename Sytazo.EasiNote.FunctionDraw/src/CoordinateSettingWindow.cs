/*
 * Dialog for editing a MathCoordinateControl's coordinate settings, bound directly to the live
 * control through DataContext, so edits reach the control as they are typed. The constructor
 * snapshots the control's save info and calls StartOperation before binding. OK redraws every
 * graph and ends the operation, while Cancel clears shapes, cancels the operation and restores the
 * snapshot. Three flags record validation errors for the interval boxes tagged "X", "Y" and "Z".
 * OK is enabled only when the boxes that matter for the chosen 2D or 3D mode are valid.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.EasiNote.Utils;
using Sytazo.Paint;
using Sytazo.Paint.Features;
using System;

namespace Sytazo.EasiNote.FunctionDraw
{
    /// <summary>
    /// CoordinateSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CoordinateSettingWindow : Window
    {
        /// <summary>
        /// Captures the state from before any edit; Cancel writes it back onto the control.
        /// </summary>
        private readonly MathCoordinateSaveInfo _oldCoordinateData;

        private MathCoordinateControl MathCoordinateControl
        {
            get { return (MathCoordinateControl) DataContext; }
        }

        public CoordinateSettingWindow(MathCoordinateControl mathCoordinateControl)
        {
            // The snapshot has to come before binding, otherwise edits pushed by the bindings
            // could already be part of it.
            _oldCoordinateData = mathCoordinateControl.GetSaveInfo();
            mathCoordinateControl.StartOperation();
            DataContext = mathCoordinateControl;
            InitializeComponent();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            MathCoordinateControl.UpdateAllGraph();
            MathCoordinateControl.EndOperation();
            // Clearing DataContext unhooks the bindings from the control before the window closes.
            DataContext = null;
            Close();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MathCoordinateControl.ClearShapes();
            MathCoordinateControl.CancelOperation();
            MathCoordinateControl.SetSaveInfo(_oldCoordinateData);
            DataContext = null;
            Close();
        }

        private bool _xIntervalHasError;
        private bool _yIntervalHasError;
        private bool _zIntervalHasError;

        /// <summary>
        /// This only sets flags and disables OK; flags are cleared again in the SourceUpdated
        /// handler once a box holds a valid value.
        /// </summary>
        private void IntervalTextBox_OnError(object sender, ValidationErrorEventArgs e)
        {
            var textBox = (TextBox) sender;
            if (((string) textBox.Tag).Equals("X"))
                _xIntervalHasError = true;
            else if (((string) textBox.Tag).Equals("Y"))
                _yIntervalHasError = true;
            else if (((string) textBox.Tag).Equals("Z"))
                _zIntervalHasError = true;
            OkButton.IsEnabled = false;
        }

        /// <summary>
        /// Starts false, so the window behaves as 3D, with the Z box required, until the 2D radio
        /// button is checked.
        /// </summary>
        private bool _is2DCoordinate = false;

        private void IntervalTextBox_OnSourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            var textBox = (TextBox) sender;
            if (((string) textBox.Tag).Equals("X"))
                _xIntervalHasError = Validation.GetHasError(textBox);
            else if (((string) textBox.Tag).Equals("Y"))
                _yIntervalHasError = Validation.GetHasError(textBox);
            else if (((string) textBox.Tag).Equals("Z"))
                _zIntervalHasError = Validation.GetHasError(textBox);

            // Example: in 2D mode valid X and Y enable OK even if Z has an error, while 3D mode
            // also needs Z valid; this handler never disables OK.
            if (_xIntervalHasError == false && _yIntervalHasError == false)
                if (_is2DCoordinate)
                    OkButton.IsEnabled = true;
                else if (_zIntervalHasError == false)
                    OkButton.IsEnabled = true;
        }

        private void RadioButton2D_OnChecked(object sender, RoutedEventArgs e)
        {
            _is2DCoordinate = true;
            // Switching to 2D re-enables OK when Z was the only invalid box.
            if (_zIntervalHasError && _xIntervalHasError == false && _yIntervalHasError == false)
                OkButton.IsEnabled = true;
        }

        private void RadioButton3D_OnChecked(object sender, RoutedEventArgs e)
        {
            _is2DCoordinate = false;
            // Switching to 3D disables OK again if the Z box is invalid.
            if (_zIntervalHasError)
                OkButton.IsEnabled = false;
        }
    }
}
