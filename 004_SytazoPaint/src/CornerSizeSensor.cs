/*
 * Attaches to a panel through an attached property and, once the panel has loaded, snapshots the
 * panel's FrameworkElement children plus two subsets chosen by index, then calls subclass hooks.
 * Setting the property detaches the previous sensor and attaches the new one, and attaching waits
 * for the panel's Loaded event when needed. The index collections are read only at that moment,
 * because their properties register no change callback.
 */
#region Using Directives

using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Sytazo.Diagnostics.Annotations;

#endregion

namespace Sytazo.Paint
{
    public class CornerSizeSensor : DependencyObject
    {
        public static readonly DependencyProperty SensorProperty = DependencyProperty.RegisterAttached(
            "Sensor", typeof(CornerSizeSensor), typeof(CornerSizeSensor),
            new PropertyMetadata(null, ScaleCornerSizeSensorPropertyChangedCallback));

        [AttachedPropertyBrowsableForType(typeof(Panel))]
        public static void SetSensor(Panel element, CornerSizeSensor value)
        {
            element.SetValue(SensorProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(Panel))]
        public static CornerSizeSensor GetSensor(Panel element)
        {
            return (CornerSizeSensor)element.GetValue(SensorProperty);
        }

        private static void ScaleCornerSizeSensorPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs o)
        {
            // Replacing the value moves the panel from the old sensor to the new one; a null side
            // is skipped, so clearing the property only detaches.
            var previous = (CornerSizeSensor)o.OldValue;
            var current = (CornerSizeSensor)o.NewValue;

            previous?.Detach();
            current?.Attach((Panel)d);
        }

        public static readonly DependencyProperty HorizontalCornerIndexesProperty = DependencyProperty.Register(
            "HorizontalCornerIndexes", typeof(Int32Collection), typeof(CornerSizeSensor), new PropertyMetadata(null));

        public Int32Collection HorizontalCornerIndexes
        {
            get { return (Int32Collection)GetValue(HorizontalCornerIndexesProperty); }
            set { SetValue(HorizontalCornerIndexesProperty, value); }
        }

        public static readonly DependencyProperty VerticalCornerIndexesProperty = DependencyProperty.Register(
            "VerticalCornerIndexes", typeof(Int32Collection), typeof(CornerSizeSensor), new PropertyMetadata(null));

        public Int32Collection VerticalCornerIndexes
        {
            get { return (Int32Collection)GetValue(VerticalCornerIndexesProperty); }
            set { SetValue(VerticalCornerIndexesProperty, value); }
        }

        protected Panel TargetPanel { get; private set; }


        private void Attach(Panel panel)
        {
            TargetPanel = panel;

            // A panel that is already loaded already has its children, so it is initialized
            // immediately instead of waiting for Loaded.
            if (TargetPanel.IsLoaded)
            {
                Initialize();
            }
            else
            {
                TargetPanel.Loaded += Panel_Loaded;
            }
        }

        private void Detach()
        {
            // Removing a handler that was never added does nothing, so this works whether or not
            // the panel loaded; Uninitialize then runs OnDetach even if Initialize never ran, and
            // in that case the corner arrays are still null inside the hook.
            TargetPanel.Loaded -= Panel_Loaded;
            Uninitialize();
        }

        private void Panel_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so the snapshot is taken only on the first load.
            TargetPanel.Loaded -= Panel_Loaded;
            Initialize();
        }


        protected FrameworkElement[] HorizontalCorners { get; private set; }

        protected FrameworkElement[] VerticalCorners { get; private set; }

        protected FrameworkElement[] Corners { get; private set; }

        /// <summary>
        /// Indexes refer to positions in Corners, which holds only FrameworkElement children in
        /// panel order; an index outside that range throws IndexOutOfRangeException. Example:
        /// children [a, b, c] with HorizontalCornerIndexes {0, 2} give HorizontalCorners [a, c],
        /// and a null collection gives an empty array. OnAttach runs only after all three arrays
        /// are filled.
        /// </summary>
        private void Initialize()
        {
            //初始化Corners
            Corners = TargetPanel.Children.OfType<FrameworkElement>().ToArray();

            //初始化HorizonalCorners
            HorizontalCorners = HorizontalCornerIndexes?.Select(x => Corners[x]).ToArray() ??
                                new FrameworkElement[0];

            //初始化VerticalCorners
            VerticalCorners = VerticalCornerIndexes?.Select(x => Corners[x]).ToArray() ??
                              new FrameworkElement[0];

            OnAttach();
        }

        private void Uninitialize()
        {
            // OnDetach is called before the arrays are cleared, so subclasses can still undo work
            // on the corners.
            OnDetach();

            HorizontalCorners = null;
            VerticalCorners = null;
            Corners = null;
        }

        /// <summary>
        /// Subclass hook that runs after the corner arrays are populated.
        /// </summary>
        protected virtual void OnAttach()
        {
        }

        protected virtual void OnDetach()
        {
        }
    }
}
