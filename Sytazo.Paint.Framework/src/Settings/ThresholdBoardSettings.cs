/*
 * Holds the drag, hit-test, manipulation and alignment thresholds for a board. Most values live in
 * a private dictionary keyed by their property names and filled with defaults in the constructor,
 * so each property reads and writes one entry. AlignmentThreshold instead uses a backing field
 * with change notification. UpdateBoardSettings copies from another instance of this type.
 */
using System.Collections.Generic;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework.Settings
{
    public class ThresholdBoardSettings : BoardSettings, IUpdateBoardSettings
    {
        /// <summary>
        /// A shallow clone made through BoardSettings.MemberwiseClone shares this dictionary, so
        /// setting a dictionary-backed property on either object changes both.
        /// </summary>
        private readonly Dictionary<string, object> _boardSettings;

        public ThresholdBoardSettings()
        {
            // Every key read by a property is added here, so the getters never miss; their casts
            // rely on each entry keeping its stored type, which is double for the manipulation and
            // align values. The default translate threshold is 20 / 3 ≈ 6.67 and the scale
            // threshold 4 / 3 ≈ 1.33.
            _boardSettings = new Dictionary<string, object>()
            {
                {DragLockValue, new DeviceInputDoubleDifferentialValue(1d, 16d, 4d)},
                {SlideLockValue, new DeviceInputDoubleDifferentialValue(3d, 10d, 5d)},
                {TranslateThresholdName, 20 / 3d},
                {ScaleThresholdName, 4 / 3d},
                {RotateThresholdName, 360d},
                {RotateAlignThresholdName, 10d},
                {AlignThresholdValue, 5d},
            };
        }


        /// <summary>
        /// Each key string equals its property name, so DragLockValue is "DragTolerance".
        /// </summary>
        private const string DragLockValue = nameof(DragTolerance);
        public DeviceInputDoubleDifferentialValue DragTolerance
        {
            get => (DeviceInputDoubleDifferentialValue) _boardSettings[DragLockValue];
            // The dictionary-backed setters raise no PropertyChanged.
            set => _boardSettings[DragLockValue] = value;
        }

        private const string SlideLockValue = nameof(HitTestTolerance);
        public DeviceInputDoubleDifferentialValue HitTestTolerance
        {
            get => (DeviceInputDoubleDifferentialValue) _boardSettings[SlideLockValue];
            set => _boardSettings[SlideLockValue] = value;
        }

        private const string TranslateThresholdName = nameof(ManipulationTranslateThreshold);
        public double ManipulationTranslateThreshold
        {
            get => (double) _boardSettings[TranslateThresholdName];
            set => _boardSettings[TranslateThresholdName] = value;
        }

        private const string ScaleThresholdName = nameof(ManipulationScaleThreshold);
        public double ManipulationScaleThreshold
        {
            get => (double) _boardSettings[ScaleThresholdName];
            set => _boardSettings[ScaleThresholdName] = value;
        }

        private const string RotateThresholdName = nameof(ManipulationRotateThreshold);
        public double ManipulationRotateThreshold
        {
            get => (double) _boardSettings[RotateThresholdName];
            set => _boardSettings[RotateThresholdName] = value;
        }

        private const string RotateAlignThresholdName = nameof(ManipulationRotateAlignThreshold);
        public double ManipulationRotateAlignThreshold
        {
            get => (double) _boardSettings[RotateAlignThresholdName];
            set => _boardSettings[RotateAlignThresholdName] = value;
        }

        private const string AlignThresholdValue = nameof(AlignThreshold);

        /// <summary>
        /// 对齐阈值
        /// </summary>
        public double AlignThreshold
        {
            get => (double) _boardSettings[AlignThresholdValue];
            set => _boardSettings[AlignThresholdValue] = value;
        }

        private double _alignmentThreshold = 5.0;

        /// <summary>
        /// <para>围绕一个对齐间隔而已知对齐的图元，应该移动的阈值。</para>
        /// <para>本参数与 <seealso cref="AlignThreshold"/> 联合控制最终对齐的阈值。</para>
        /// <para>本参数控制对齐线的反对齐条件，而 <see cref="AlignThreshold"/> 控制侦测对齐线的阈值。</para>
        /// </summary>
        public double AlignmentThreshold
        {
            get => _alignmentThreshold;
            set
            {
                // double.Equals treats two NaN values as equal, so assigning NaN twice raises only
                // one event.
                if (value.Equals(_alignmentThreshold)) return;
                _alignmentThreshold = value;
                OnPropertyChanged();
            }
        }

        public void UpdateBoardSettings(BoardSettings boardSettings)
        {
            // Only AlignmentThreshold is copied, and the dictionary values stay as they are; an
            // argument of any other settings type throws InvalidCastException here.
            var setting = (ThresholdBoardSettings) boardSettings;
            AlignmentThreshold = setting.AlignmentThreshold;
        }
    }
}
