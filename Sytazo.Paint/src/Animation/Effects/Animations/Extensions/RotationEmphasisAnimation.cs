/*
 * Rotates an element as an emphasis effect, and lets the caller jump between its pre-play pose and
 * its end-of-play pose without running the storyboard. InitializeStoryboard records the element's
 * transform and the rotation center in board coordinates. BackToPreparingState puts that transform
 * back. GoToPlayedState builds the final pose by appending a rotation of EndAngle about the
 * recorded center, and does nothing until InitializeStoryboard has run once.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions;

/// <summary>
/// 旋转强调
/// </summary>
public class RotationEmphasisAnimation : RotationAnimation, IAdjustableRotationAnimation, IAnimationState, IAnimationAnnotation
{
    /// <summary>
    /// 播放前的变换矩阵
    /// </summary>
    private Matrix? _savedTransform;

    /// <summary>
    /// 播放时的旋转中心点
    /// </summary>
    private Point? _savedRotationCenter;

    /// <summary>
    /// 旋转中心点
    /// </summary>
    public Point AdjustableRotationCenter { get => TransformPointOwnerToBoard(RotationCenter); set => RotationCenter = TransformPointBoardToOwner(value); }

    /// <summary>
    /// 可调旋转角
    /// </summary>
    public double AdjustableRotationAngle => EndAngle - StartAngle;

    /// <summary>
    /// 是否支持预览
    /// </summary>
    bool IAnimationAnnotation.IsSupportPreview => _isSupportPreview;

    /// <summary>
    /// 是否支持预览
    /// </summary>
    private readonly bool _isSupportPreview = true;

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    internal RotationEmphasisAnimation()
    {
        Initialize();
    }

    /// <summary>
    /// 创建动画的实例
    /// </summary>
    /// <param name="owner"></param>
    public RotationEmphasisAnimation(UIElement owner) : base(owner)
    {
        Initialize();
    }

    /// <inheritdoc />
    protected override void InitializeStoryboard()
    {
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }
        _savedTransform = element.Transform;
        // The center is stored in board coordinates because GoToPlayedState appends the rotation
        // after the element's whole transform, where board space applies.
        _savedRotationCenter = TransformPointOwnerToBoard(RotationCenter);
        base.InitializeStoryboard();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        if (Owner is Element element)
        {
            // RotationCenter is held in owner coordinates, so the center of the bounds is
            // converted from board space first; without an Element owner the inherited center
            // stays.
            RotationCenter = TransformPointBoardToOwner(Geometry2D.Center(element.Bounds));
        }
    }

    /// <summary>
    /// 返回准备状态
    /// </summary>
    public void BackToPreparingState()
    {
        // Restores only once a play has been recorded. The center is kept, so GoToPlayedState
        // still works afterward, and clearing the transform makes the next GoToPlayedState take
        // the restored one as its base.
        if (_savedTransform.HasValue && _savedRotationCenter.HasValue)
        {
            if (Owner is not Element element)
            {
                throw new ArgumentException("Owner isn't element!");
            }
            element.Transform = _savedTransform.Value;
            _savedTransform = null;
        }
    }

    /// <summary>
    /// 切换至已播放状态
    /// </summary>
    public void GoToPlayedState()
    {
        if (_savedRotationCenter.HasValue)
        {
            // While a saved transform exists it is reused as the base, so a second call does not
            // stack a second rotation.
            if (!_savedTransform.HasValue)
            {
                if (Owner is not Element element)
                {
                    throw new ArgumentException("Owner isn't element!");
                }
                _savedTransform = element.Transform;
            }
            SetRenderTransform(EndAngle, _savedTransform.Value, _savedRotationCenter.Value);
        }
    }

    /// <summary>
    /// 设置渲染变换
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="matrix"></param>
    /// <param name="rotationCenter"></param>
    /// <exception cref="ArgumentException"></exception>
    private void SetRenderTransform(double angle, Matrix matrix, Point rotationCenter)
    {
        if (Owner is not Element element)
        {
            throw new ArgumentException("Owner isn't element!");
        }
        var rotateTransform = new RotateTransform
        {
            CenterX = rotationCenter.X,
            CenterY = rotationCenter.Y,
            Angle = angle
        };
        // Matrix is a value type, so appending changes only this copy, and the saved matrix stays
        // as recorded.
        matrix.Append(rotateTransform.Value);
        element.Transform = matrix;
    }
}
