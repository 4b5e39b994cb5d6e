/*
 * Shows content inside a templated Viewbox, scaled by PantographRatio and shifted by Offset
 * through a TranslateTransform on the content host. Changes to either dependency property reach
 * SetContentRatio or SetContentTranslation, which do nothing until OnApplyTemplate has found the
 * template parts. A NaN ratio means fit-to-board mode: the fitting ratio and the centring Offset
 * are computed again on every layout pass until CloseScaleFittingBoard ends the mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint
{
    public class SlideRoamingControl : ContentControl
    {
        /// <summary>
        /// Set at the end of OnApplyTemplate; until then the guarded methods return early because
        /// the template parts are still null.
        /// </summary>
        private bool _isTemplateApplied = false;
        private Viewbox _viewbox;
        private ContentPresenter _contentHost;

        /// <summary>
        /// The default is NaN, so the replay in OnApplyTemplate starts the control in fit-to-board
        /// mode, and the two-way default lets computed ratios flow back to bound sources.
        /// </summary>
        public static readonly DependencyProperty PantographRatioProperty = DependencyProperty.Register(
            "PantographRatio", typeof (double), typeof (SlideRoamingControl), new FrameworkPropertyMetadata(
                double.NaN,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PantographRatioPropertyChangedCallback));

        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset", typeof (Vector), typeof (SlideRoamingControl), new FrameworkPropertyMetadata(
                new Vector(0, 0),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OffsetPropertyChangedCallback));

        static SlideRoamingControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (SlideRoamingControl),
                                                     new FrameworkPropertyMetadata(typeof (SlideRoamingControl)));
        }

        /// <summary>
        /// This is the ratio actually used to size the Viewbox; NaN marks fit-to-board mode.
        /// </summary>
        private double _pantographRatioInner = 1;

        private readonly TranslateTransform _contenTranslateTransform = new TranslateTransform();

        public SlideRoamingControl()
        {
            LayoutUpdated += OnLayoutUpdated;
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (double.IsNaN(_pantographRatioInner))
            {
                ScaleFittingBoardInner();
            }
        }

        public override void OnApplyTemplate()
        {
            _viewbox = (Viewbox) Template.FindName("PART_Viewbox", this);
            _contentHost = (ContentPresenter) Template.FindName("PART_ContentHost", this);
            _contentHost.SizeChanged += (sender, args) => UpdateViewBoxSize();
            _isTemplateApplied = true;

            // Values set before the template existed were dropped by the guards, so both are
            // applied again once the dispatcher reaches Loaded priority.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                                                                             {
                                                                                 SetContentRatio(PantographRatio);
                                                                                 SetContentTranslation(Offset);
                                                                             }));
        }

        public double PantographRatio
        {
            get { return (double) GetValue(PantographRatioProperty); }
            set { SetValue(PantographRatioProperty, value); }
        }

        public Vector Offset
        {
            get { return (Vector) GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        private static void PantographRatioPropertyChangedCallback(DependencyObject sender,
                                                                   DependencyPropertyChangedEventArgs e)
        {
            var slideRoamingControl = (SlideRoamingControl) sender;
            var value = (double) e.NewValue;
            slideRoamingControl.SetContentRatio(value);
        }

        private static void OffsetPropertyChangedCallback(DependencyObject sender,
                                                          DependencyPropertyChangedEventArgs e)
        {
            var slideRoamingControl = (SlideRoamingControl) sender;
            var value = (Vector) e.NewValue;
            slideRoamingControl.SetContentTranslation(value);
        }

        private void UpdateViewBoxSize()
        {
            double ratio = _pantographRatioInner;
            // The Viewbox gets the content's desired size times the ratio, so 1600x1000 at 0.5
            // gives 800x500. A negative result is made positive, and a NaN ratio gives NaN, which
            // leaves the Viewbox auto-sized.
            double viewboxWidth = _contentHost.DesiredSize.Width*ratio;
            double viewboxHeight = _contentHost.DesiredSize.Height*ratio;
            _viewbox.Width = viewboxWidth > 0 ? viewboxWidth : -viewboxWidth;
            _viewbox.Height = viewboxHeight > 0 ? viewboxHeight : -viewboxHeight;
        }

        private void SetContentRatio(double value)
        {
            if (!_isTemplateApplied)
            {
                return;
            }

            // Fitting assigns PantographRatio, which calls back into this method with the computed
            // value; this outer call then stores NaN again.
            if (double.IsNaN(value))
            {
                ScaleFittingBoardInner();
            }

            _pantographRatioInner = value;

            UpdateViewBoxSize();
        }

        private void SetContentTranslation(Vector vector)
        {
            if (!_isTemplateApplied)
            {
                return;
            }

            // The offset is divided by the public ratio, not the inner one, so an Offset of (0,
            // 50) at ratio 0.5 moves the content host by (0, 100).
            _contenTranslateTransform.X = vector.X/PantographRatio;
            _contenTranslateTransform.Y = vector.Y/PantographRatio;

            _contentHost.RenderTransform = _contenTranslateTransform;
        }

        public void ScaleHundredPercent()
        {
            PantographRatio = 1;
        }

        public void ScaleFittingBoard()
        {
            ScaleFittingBoardInner();
        }

        public void CloseScaleFittingBoard()
        {
            // Copies the ratio found by the last fit into the inner field, which ends fit mode so
            // that layout passes stop refitting.
            _pantographRatioInner = PantographRatio;
            UpdateViewBoxSize();
        }

        private void ScaleFittingBoardInner()
        {
            if (!_isTemplateApplied)
            {
                return;
            }

            _viewbox.Width = double.NaN;
            _viewbox.Height = double.NaN;

            // Only the widths are used: a Viewbox 800 wide over content 1600 wide gives 0.5.
            var minPantographRatio = _viewbox.ActualWidth/_contentHost.ActualWidth;
            // If the value changes, the callback gives the Viewbox a fixed size; the resets below
            // clear it again, and the inner NaN keeps fit mode active.
            PantographRatio = minPantographRatio;
            _pantographRatioInner = double.NaN;

            _viewbox.Width = double.NaN;
            _viewbox.Height = double.NaN;

            // This centres the scaled content, so a 800x600 control with 1600x1000 content at 0.5
            // gets an Offset of (0, 50).
            var child = new Vector((ActualWidth - _contentHost.DesiredSize.Width*minPantographRatio)/2,
                                   (ActualHeight - _contentHost.DesiredSize.Height*minPantographRatio)/2);
            Offset = child;
        }
    }
}
