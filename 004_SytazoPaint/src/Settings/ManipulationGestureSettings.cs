/*
 * Board settings for manipulation gestures: enabling adds a ManipulationGestureFilter to the board
 * and disabling removes it, while the properties hold scaling limits, alignment values and
 * switches as plain values with defaults.
 */
namespace Sytazo.Paint.Settings
{
    public class ManipulationGestureSettings : BoardAttachedSettings
    {
        #region Dependency properties

        public static readonly System.Windows.DependencyProperty ManipulationGestureSettingsProperty;

        static ManipulationGestureSettings()
        {
            ManipulationGestureSettingsProperty = RegisterDependencyProperty<ManipulationGestureSettings>();
        }

        #endregion Dependency properties

        protected override void OnEnabled()
        {
            FilterSettingsUtil.EnableFilter<ManipulationGestureFilter>(this.Board);
        }

        protected override void OnDisabled()
        {
            FilterSettingsUtil.DisableFilter<ManipulationGestureFilter>(this.Board);
        }

        public bool IsScalingEnabled { get; set; } = true;

        /// <summary>
        /// Scaling defaults to a range of 0.05 to 50; the alignment threshold starts at 0 with no
        /// pivots, undo/redo is on and single touch is off.
        /// </summary>
        public double MaxScaleRatio { get; set; } = 50;

        public double MinScaleRatio { get; set; } = 0.05;

        /// <summary>
        /// the threshold to which element should be aligned to integer scale factor
        /// </summary>
        public double AutoScaleAliagningThreshold { get; set; }

        public double[] AutoScaleAliagningPivots { get; set; } = new double[0];

        public bool IsUndoRedoEnabled { get; set; } = true;

        public bool IsSingleTouchEnabled { get; set; }

        public ElementBehaviorOnManipulation ElementBehaviorOnManipulation { get; set; }
    }
}
