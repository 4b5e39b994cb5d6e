using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 表示用于白板平移拉伸手势的设置项。
    /// </summary>
    public class ManipulationGestureSettings : BoardFilterSettings
    {
        /// <summary>
        /// 缩放是否可用。
        /// </summary>
        private bool _isScalingEnabled = true;

        /// <summary>
        /// 最大缩放倍率。
        /// </summary>
        private double _maxScaleRatio = 50;

        /// <summary>
        /// 最小缩放倍率。
        /// </summary>
        private double _minScaleRatio = 0.05;

        /// <summary>
        /// 自动缩放对齐阈值。
        /// </summary>
        private double _autoScaleAliagningThreshold;

        /// <summary>
        /// 当前是否单指操作可用。
        /// </summary>
        private bool _isSingleTouchEnabled;

        /// <summary>
        /// 是否开启撤销重做功能。
        /// </summary>
        private bool _isUndoRedoEnabled = true;

        /// <summary>
        /// 是否启用仅仅针对滑块内对象的独立的操作。
        /// </summary>
        private bool _isSlideIndependentManipulation;

        /// <summary>
        /// 是否允许激活的委托。
        /// </summary>
        private Predicate<ActiveModeFilter>? _onCanBeActivated;

        /// <summary>
        ///  作用在白板上的移动、缩放、旋转的 ElementBehavior。
        /// </summary>
        private ElementBehaviorOnManipulation _elementBehaviorOnManipulation;

        /// <summary>
        ///  自动缩放对齐枢轴点。
        /// </summary>
        private double[] _autoScaleAliagningPivots = Array.Empty<double>();

        /// <summary>
        /// 默认平移。
        /// </summary>
        private Vector? _defaultOffset;

        /// <summary>
        /// 默认缩放。
        /// </summary>
        private double? _defaultScale;

        /// <summary>
        /// 实例化<see cref="ManipulationGestureSettings"/>类型的新实例。
        /// </summary>
        public ManipulationGestureSettings()
        {
        }

        /// <summary>
        /// 是否允许激活的委托。
        /// </summary>
        public Predicate<ActiveModeFilter>? OnCanBeActivated
        {
            // Null means no activation check was supplied.
            get => _onCanBeActivated;
            set => _onCanBeActivated = value;
        }

        /// <summary>
        /// 获取或设置缩放是否可用。
        /// </summary>
        public bool IsScalingEnabled
        {
            get => _isScalingEnabled;
            set => _isScalingEnabled = value;
        }

        /// <summary>
        /// 获取或设置允许缩放的最大倍率。
        /// </summary>
        public double MaxScaleRatio
        {
            // Neither bound is validated here, so nothing stops MaxScaleRatio from being set below
            // MinScaleRatio; the defaults are 50 and 0.05.
            get => _maxScaleRatio;
            set => _maxScaleRatio = value;
        }

        /// <summary>
        /// 获取或设置允许缩放的最小倍率。
        /// </summary>
        public double MinScaleRatio
        {
            get { return _minScaleRatio; }
            set { _minScaleRatio = value; }
        }

        /// <summary>
        /// 获取或设置自动缩放对齐阈值。
        /// </summary>
        public double AutoScaleAliagningThreshold
        {
            // Defaults to 0, the default for a double field.
            get => _autoScaleAliagningThreshold;
            set => _autoScaleAliagningThreshold = value;
        }

        /// <summary>
        /// 获取或设置自动缩放对齐枢轴点。
        /// </summary>
        public double[] AutoScaleAliagningPivots
        {
            // Defaults to an empty array rather than null, so callers can enumerate it without a
            // null check.
            get => _autoScaleAliagningPivots;
            set => _autoScaleAliagningPivots = value;
        }

        /// <summary>
        /// 获取或设置是否启用单指触控手势。
        /// </summary>
        public bool IsSingleTouchEnabled
        {
            // Off by default, so gestures need more than one finger unless this is enabled.
            get => _isSingleTouchEnabled;
            set => _isSingleTouchEnabled = value;
        }

        /// <summary>
        ///  获取或设置 作用在白板上的移动、缩放、旋转的 ElementBehavior。
        /// </summary>
        public ElementBehaviorOnManipulation ElementBehaviorOnManipulation
        {
            get { return _elementBehaviorOnManipulation; }
            set { _elementBehaviorOnManipulation = value; }
        }

        /// <summary>
        /// 获取或设置手势操作是否支持撤销重做功能。
        /// </summary>
        public bool IsUndoRedoEnabled
        {
            // On by default.
            get => _isUndoRedoEnabled;
            set => _isUndoRedoEnabled = value;
        }

        /// <summary>
        /// 获取或设置是否启用滑块内对象独立的操作。
        /// </summary>
        public bool IsSlideIndependentManipulation
        {
            // Off by default.
            get => _isSlideIndependentManipulation;
            set => _isSlideIndependentManipulation = value;
        }

        /// <summary>
        /// 获取或设置默认偏移。
        /// </summary>
        public Vector? DefaultOffset
        {
            // Null means no default offset was configured, which is distinct from a zero vector.
            get => _defaultOffset;
            set => _defaultOffset = value;
        }

        /// <summary>
        /// 获取或设置默认缩放。
        /// </summary>
        public double? DefaultScale
        {
            // Null means no default scale was configured; the obsolete DefaultScaleX and
            // DefaultScaleY both return this single value.
            get => _defaultScale;
            set => _defaultScale = value;
        }

        #region 已废弃的属性

        /// <summary>
        /// 获取默认的X轴方向的缩放比例。
        /// <para>
        /// 此成员已过时。 请使用 <see cref="DefaultScale"/> 代替它。
        /// </para>
        /// </summary>
        public double? DefaultScaleX => DefaultScale;

        /// <summary>
        /// 获取默认的Y轴方向的缩放比例。
        /// <para>
        /// 此成员已过时。 请使用 <see cref="DefaultScale"/> 代替它。
        /// </para>
        /// </summary>
        public double? DefaultScaleY => DefaultScale;

        #endregion
    }
}
