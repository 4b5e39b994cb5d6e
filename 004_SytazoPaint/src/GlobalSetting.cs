/*
 * Keeps a board's tunable settings in one string-keyed dictionary that is filled with defaults on
 * construction, and exposes each entry as a typed property that casts on read. The string indexer
 * reaches the same entries by key, so a value of the wrong type stored through it makes the
 * matching typed getter throw InvalidCastException. BoardSettingExtensions stores one
 * BoardSettings in a read-only attached property that inherits down the WPF element tree. The
 * first read on an object with no inherited or local value creates a fresh instance and stores it
 * there. Board, Slide, Element and selection boxes all go through that same lookup.
 */
using Sytazo.Paint.Markups;
using Sytazo.Windows.Input;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Sytazo.Paint
{
    public sealed class BoardSettings : IEnumerable
    {
        public BoardSettings()
        {
            // The thresholds are stored as boxed doubles (10.0, not 10) because their getters
            // unbox with an exact (double) cast, which throws on a boxed int. Each tolerance is
            // built from three numbers.
            _settingDictionary = new Dictionary<string, object>()
            {
                { DragToleranceKey, new DeviceInputDoubleDifferentialValue(1, 16, 4) },
                { HitTestToleranceKey, new DeviceInputDoubleDifferentialValue(3, 10, 5) },
                { ManipulationTranslateThresholdKey, 10.0 },
                { ManipulationScaleThresholdKey, 2.0 },
                { ManipulationRotateThresholdKey, 360.0 },
                { ManipulationRotateAlignThresholdKey, 10.0 },
                { AlignThresholdKey, 5.0 },
                { DragableCursorKey, CursorCreator.Create(CursorStyle.Move) },
                { DraggingCursorKey, CursorCreator.Create(CursorStyle.Move) },
                { RotateCursorKey, CursorCreator.Create(CursorStyle.Rotate) },
                { IsElementTransformEnabledKey, false },
                { IsGroupInnerSelectionEnabledKey, false },
            };
        }

        private readonly Dictionary<string, object> _settingDictionary;

        /// <summary>
        /// A read with an unknown key throws KeyNotFoundException. A write with a new key adds an
        /// entry, which the enumerator then also yields.
        /// </summary>
        public object this[string key]
        {
            get => _settingDictionary[key];
            // Stores any object without a type check. If 10 is written instead of 10.0 to a double
            // key, the next read through the typed property throws.
            set => _settingDictionary[key] = value;
        }

        private const string DragToleranceKey = "DragTolerance";
        public DeviceInputDoubleDifferentialValue DragTolerance
        {
            get => (DeviceInputDoubleDifferentialValue)_settingDictionary[DragToleranceKey];
            set => _settingDictionary[DragToleranceKey] = value;
        }
        private const string HitTestToleranceKey = "HitTestTolerance";
        public DeviceInputDoubleDifferentialValue HitTestTolerance
        {
            get => (DeviceInputDoubleDifferentialValue)_settingDictionary[HitTestToleranceKey];
            set => _settingDictionary[HitTestToleranceKey] = value;
        }
        private const string ManipulationTranslateThresholdKey = "ManipulationTranslateThreshold";
        public double ManipulationTranslateThreshold
        {
            get => (double)_settingDictionary[ManipulationTranslateThresholdKey];
            set => _settingDictionary[ManipulationTranslateThresholdKey] = value;
        }
        private const string ManipulationScaleThresholdKey = "ManipulationScaleThreshold";
        public double ManipulationScaleThreshold
        {
            get => (double)_settingDictionary[ManipulationScaleThresholdKey];
            set => _settingDictionary[ManipulationScaleThresholdKey] = value;
        }
        private const string ManipulationRotateThresholdKey = "ManipulationRotateThreshold";
        public double ManipulationRotateThreshold
        {
            get => (double)_settingDictionary[ManipulationRotateThresholdKey];
            set => _settingDictionary[ManipulationRotateThresholdKey] = value;
        }
        private const string ManipulationRotateAlignThresholdKey = "ManipulationRotateAlignThreshold";
        public double ManipulationRotateAlignThreshold
        {
            get => (double)_settingDictionary[ManipulationRotateAlignThresholdKey];
            set => _settingDictionary[ManipulationRotateAlignThresholdKey] = value;
        }
        private const string AlignThresholdKey = "AlignThreshold";
        public double AlignThreshold
        {
            get => (double)_settingDictionary[AlignThresholdKey];
            set => _settingDictionary[AlignThresholdKey] = value;
        }
        private const string DragableCursorKey = "DragableCursor";
        public Cursor DragableCursor
        {
            get => (Cursor)_settingDictionary[DragableCursorKey];
            set => _settingDictionary[DragableCursorKey] = value;
        }
        private const string DraggingCursorKey = "DraggingCursor";
        public Cursor DraggingCursor
        {
            get => (Cursor)_settingDictionary[DraggingCursorKey];
            set => _settingDictionary[DraggingCursorKey] = value;
        }
        private const string RotateCursorKey = "RotateCursor";
        public Cursor RotateCursor
        {
            get => (Cursor)_settingDictionary[RotateCursorKey];
            set => _settingDictionary[RotateCursorKey] = value;
        }
        private const string IsElementTransformEnabledKey = "IsElementTransformEnabled";
        public bool IsElementTransformEnabled
        {
            get => (bool)_settingDictionary[IsElementTransformEnabledKey];
            set => _settingDictionary[IsElementTransformEnabledKey] = value;
        }
        private const string IsGroupInnerSelectionEnabledKey = "IsGroupInnerSelectionEnabled";
        public bool IsGroupInnerSelectionEnabled
        {
            get => (bool)_settingDictionary[IsGroupInnerSelectionEnabledKey];
            set => _settingDictionary[IsGroupInnerSelectionEnabledKey] = value;
        }

        /// <summary>
        /// Boxes the dictionary's enumerator, so enumeration yields KeyValuePair&lt;string,
        /// object&gt; items.
        /// </summary>
        public IEnumerator GetEnumerator() => (IEnumerator)_settingDictionary.GetEnumerator();
    }

    public static class BoardSettingExtensions
    {
        /// <summary>
        /// Inherits is set, so a value placed on a Board flows to the slides, elements and boxes
        /// below it in the element tree. The property is read-only, so only code holding this key
        /// can set it.
        /// </summary>
        public static readonly DependencyPropertyKey SettingsPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
            "Settings", typeof(BoardSettings), typeof(BoardSettingExtensions),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Returns the inherited or local value. When there is none, it creates a default
        /// BoardSettings and sets it locally on d, which from then on also inherits to d's
        /// descendants. A local value outranks an inherited one, so a later value set on an
        /// ancestor Board does not replace settings created here.
        /// </summary>
        private static BoardSettings GetSettings(this DependencyObject d)
        {
            var settings = (BoardSettings)d.GetValue(SettingsPropertyKey.DependencyProperty);
            if (settings == null)
            {
                settings = new BoardSettings();
                d.SetValue(SettingsPropertyKey, settings);
            }
            return settings;
        }

        private static void SetSettings(this DependencyObject d, BoardSettings settings)
            => d.SetValue(SettingsPropertyKey, settings);

        /// <summary>
        /// The cast selects the private DependencyObject overload. Without it, this call would
        /// resolve back to itself and recurse.
        /// </summary>
        public static void SetSettings(this Board board, BoardSettings settings) => ((DependencyObject)board).SetSettings(settings);

        public static BoardSettings Settings(this Board board) => board.GetSettings();
        public static BoardSettings Settings(this Slide slide) => slide.GetSettings();
        internal static BoardSettings Settings(this Element element) => element.GetSettings();

        /// <summary>
        /// The cast throws InvalidCastException if the ISelectionBox implementation is not a
        /// DependencyObject.
        /// </summary>
        internal static BoardSettings Settings(this ISelectionBox box) => ((DependencyObject)box).GetSettings();
    }
}
