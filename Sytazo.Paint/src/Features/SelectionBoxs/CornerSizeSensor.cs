/*
 * Attached to a Panel, collects the panel's FrameworkElement children as corners once it is loaded
 * and picks horizontal and vertical subsets from them by index. Setting the attached Sensor
 * property detaches the old sensor and attaches the new one. Attaching waits for the panel's
 * Loaded event when the panel is not loaded yet. Subclasses react through OnAttach, called after
 * the arrays are filled, and OnDetach, called before they are cleared.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    public class CornerSizeSensor : DependencyObject
    {
        /// <summary>
        /// The change callback does the attach and detach work, so assigning a sensor to a panel is
        /// what activates it.
        /// </summary>
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.RegisterAttached("Sensor", typeof(CornerSizeSensor), typeof(CornerSizeSensor),
                new PropertyMetadata(null, ScaleCornerSizeSensorPropertyChangedCallback));

        private Panel _targetPanel;
        private FrameworkElement[] _horizontalCorners;
        private FrameworkElement[] _verticalCorners;
        private FrameworkElement[] _corners;

        /// <summary>
        /// Positions within Corners, which counts only FrameworkElement children in panel order; an
        /// index outside that range throws when Initialize runs.
        /// </summary>
        public static readonly DependencyProperty HorizontalCornerIndexesProperty =
            DependencyProperty.Register("HorizontalCornerIndexes", typeof(Int32Collection),
                typeof(CornerSizeSensor), new PropertyMetadata(null));

        public static readonly DependencyProperty VerticalCornerIndexesProperty =
            DependencyProperty.Register("VerticalCornerIndexes", typeof(Int32Collection),
                typeof(CornerSizeSensor), new PropertyMetadata(null));

        public static void SetSensor(Panel element, CornerSizeSensor value)
        {
            element.SetValue(SensorProperty, value);
        }

        public static CornerSizeSensor GetSensor(Panel element)
        {
            return (CornerSizeSensor)element.GetValue(SensorProperty);
        }

        private static void ScaleCornerSizeSensorPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs o)
        {
            var oldSensor = (CornerSizeSensor)o.OldValue;
            var newSensor = (CornerSizeSensor)o.NewValue;
            // The old sensor is detached before the new one attaches. The cast at the next step
            // means the property must sit on a Panel, as SetSensor requires.
            oldSensor?.Detach();
            newSensor?.Attach((Panel)d);
        }

        public Int32Collection HorizontalCornerIndexes
        {
            get => (Int32Collection)GetValue(HorizontalCornerIndexesProperty);
            set => SetValue(HorizontalCornerIndexesProperty, value);
        }

        public Int32Collection VerticalCornerIndexes
        {
            get => (Int32Collection)GetValue(VerticalCornerIndexesProperty);
            set => SetValue(VerticalCornerIndexesProperty, value);
        }

        protected Panel TargetPanel
        {
            get => _targetPanel;
            private set => _targetPanel = value;
        }

        private void Attach(Panel panel)
        {
            TargetPanel = panel;
            // An already loaded panel has its children, so initialization runs at once; otherwise
            // it is deferred to the first Loaded.
            if (TargetPanel.IsLoaded)
            {
                Initialize();
                return;
            }
            TargetPanel.Loaded += Panel_Loaded;
        }

        private void Detach()
        {
            // Removing the handler does no harm if it already fired. Uninitialize still calls
            // OnDetach even when Initialize never ran, so overrides may see null arrays.
            TargetPanel.Loaded -= Panel_Loaded;
            Uninitialize();
        }

        private void Panel_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so a later Loaded, for example after the panel is reloaded, does
            // not initialize again.
            TargetPanel.Loaded -= Panel_Loaded;
            Initialize();
        }

        protected FrameworkElement[] HorizontalCorners
        {
            get => _horizontalCorners;
            private set => _horizontalCorners = value;
        }

        protected FrameworkElement[] VerticalCorners
        {
            get => _verticalCorners;
            private set => _verticalCorners = value;
        }

        protected FrameworkElement[] Corners
        {
            get => _corners;
            private set => _corners = value;
        }

        private void Initialize()
        {
            // Example: four FrameworkElement children with HorizontalCornerIndexes "0 2" give
            // HorizontalCorners = [Corners[0], Corners[2]]. Non-FrameworkElement children are
            // skipped, which shifts the indexes.
            Corners = TargetPanel.Children.OfType<FrameworkElement>().ToArray();
            // Missing index lists become empty arrays, so OnAttach overrides can iterate without
            // null checks.
            HorizontalCorners = HorizontalCornerIndexes?.Select(x => Corners[x]).ToArray() ??
                                new FrameworkElement[0];
            VerticalCorners = VerticalCornerIndexes?.Select(x => Corners[x]).ToArray() ??
                              new FrameworkElement[0];
            OnAttach();
        }

        private void Uninitialize()
        {
            OnDetach();
            // Cleared after OnDetach, so overrides can still use the arrays while detaching.
            HorizontalCorners = null;
            VerticalCorners = null;
            Corners = null;
        }

        protected virtual void OnAttach()
        {
        }

        protected virtual void OnDetach()
        {
        }
    }
}
