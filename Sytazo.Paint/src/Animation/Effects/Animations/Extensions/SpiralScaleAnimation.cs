using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 螺旋动画
/// </summary>
public abstract class SpiralScaleAnimation : PathScaleAnimation
{
    /// <summary>
    /// 自定义缩放比
    /// </summary>
    private double _ratio = 1;

    /// <summary>
    /// 螺旋点集合
    /// </summary>
    private PointCollection _points;

    /// <summary>
    /// 贝塞尔曲线点集
    /// </summary>
    private BezierInfos _beziers;

    /// <summary>
    /// 螺旋点集合
    /// </summary>
    private PointCollection Points
    {
        get => _points;
        set => _points = value;
    }

    /// <summary>
    /// 贝塞尔曲线点集
    /// </summary>
    private BezierInfos Beziers
    {
        get => _beziers;
        set => _beziers = value;
    }

    /// <summary>
    /// 比率
    /// </summary>
    protected double Ratio
    {
        get => _ratio;

        set
        {
            // Values below 1 are raised to 1, so the ratio is never less than 1.
            if (value <= 1)
            {
                value = 1;
            }
            _ratio = value;
        }
    }

    /// <summary>
    /// 时长
    /// </summary>
    private double _durationSeconds = 300;
    private string _spiralPath;

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal SpiralScaleAnimation()
    {
        // At construction the field is still unset; subclasses call Initialize again with their
        // own path.
        Initialize(_spiralPath);
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    protected SpiralScaleAnimation(UIElement owner) : base(owner)
    {
        Initialize(_spiralPath);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="spiralPath"></param>
    protected void Initialize(string spiralPath)
    {
        _spiralPath = spiralPath;
        // The path string is kept so that InitializeStoryboard can apply it again before each
        // play.
        UpdatePath(_spiralPath);
    }

    /// <inheritdoc />
    protected override void InitializeStoryboard()
    {
        // The path is rebuilt before each play so that the base works from the current owner.
        UpdatePath(_spiralPath);
        base.InitializeStoryboard();
    }
}
