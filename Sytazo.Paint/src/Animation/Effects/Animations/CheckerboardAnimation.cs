/*
 * Makes the owner appear or disappear through a tiled checkerboard by animating its opacity mask.
 * InitializeStoryboard picks start and end rectangles from Effect and Direction. It saves the
 * owner's current mask once, installs a white tiled DrawingBrush built from three rectangles, and
 * queues three RectAnimations that reach those rectangles through a property path. OnCompleted
 * puts the saved mask back and re-arms the save. Effect and Direction travel through the save-info
 * methods.
 */
using Sytazo.Paint.Framework.Animations;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// The checkerboard animate type.
/// </summary>
public class CheckerboardAnimation : DirectAnimation
{
    #region Private Fields
    
    /// <summary>
    /// Only AnimationEffect.Out is tested below; every other value gives the growing (appearing)
    /// rectangles.
    /// </summary>
    private AnimationEffect _effect;
    private AnimationDirection _direction = AnimationDirection.Horizontal;
    /// <summary>
    /// The mask the owner had before the first InitializeStoryboard; OnCompleted restores it.
    /// </summary>
    private Brush _oldBrush;
    /// <summary>
    /// Stays true until OnCompleted, so re-initializing before completion never captures the
    /// checkerboard brush itself as the old mask.
    /// </summary>
    private bool _maskSaved;
    
    #endregion
    
    #region Public Properties
    
    /// <summary>
    ///  获取或设置动画运动方向。
    /// </summary>
    public AnimationDirection Direction
    {
        get => _direction;
        set
        {
            if (_direction == value) return;
            _direction = value;
            OnPropertyChanged(nameof(Direction));
        }
    }
    
    /// <summary>
    ///  获取或设置动画效果。
    /// </summary>
    public AnimationEffect Effect
    {
        get => _effect;
        set
        {
            if (_effect == value) return;
            _effect = value;
            OnPropertyChanged(nameof(Effect));
        }
    }
    
    #endregion Public Properties
    
    /// <summary>
    /// 序列化的时候需要这个东西。
    /// </summary>
    internal CheckerboardAnimation() { }

    public CheckerboardAnimation(UIElement owner) : base(owner) { }

    protected override void InitializeStoryboard()
    {
        // Coordinates are in the 2x2 Viewbox of one tile: rect1 is the top row, rect2 the
        // bottom-left cell and rect3 the bottom-right cell. For In with a 1 s duration, rect1
        // widens 0→2 over 1 s, rect3 widens 0→1 over 0–0.5 s and rect2 over 0.5–1 s. At 0.5 s the
        // top-left and bottom-right cells are covered, which is the checkerboard.
        var fromDefaultRect1 = new Rect(0, 0, 0, 1);
        var fromDefaultRect2 = new Rect(0, 1, 0, 1);
        var fromDefaultRect3 = new Rect(1, 1, 0, 1);
        var toDefaultRect1 = new Rect(0, 0, 2, 1);
        var toDefaultRect2 = new Rect(0, 1, 1, 1);
        var toDefaultRect3 = new Rect(1, 1, 1, 1);

        //效果默认是从无到有
        if (Effect == AnimationEffect.Out)
        {
            // Out uses the same rectangles with from and to swapped, so the covered area shrinks
            // to zero width.
            fromDefaultRect1 = new Rect(0, 0, 2, 1);
            fromDefaultRect2 = new Rect(0, 1, 1, 1);
            fromDefaultRect3 = new Rect(1, 1, 1, 1);
            toDefaultRect1 = new Rect(0, 0, 0, 1);
            toDefaultRect2 = new Rect(0, 1, 0, 1);
            toDefaultRect3 = new Rect(1, 1, 0, 1);
        }

        //竖直方向
        if (Direction == AnimationDirection.Vertical)
        {
            // Replaces every value assigned above, so the Out case has to be tested again inside
            // this branch. Vertically, rect1 is the left column growing in height 0→2, and rect2
            // and rect3 are the top and bottom cells of the right column.
            fromDefaultRect1 = new Rect(0, 0, 1, 0);
            fromDefaultRect2 = new Rect(1, 0, 1, 0);
            fromDefaultRect3 = new Rect(1, 1, 1, 0);
            toDefaultRect1 = new Rect(0, 0, 1, 2);
            toDefaultRect2 = new Rect(1, 0, 1, 1);
            toDefaultRect3 = new Rect(1, 1, 1, 1);
            //从有到无
            if(Effect == AnimationEffect.Out)
            {
                fromDefaultRect1 = new Rect(0, 0, 1, 2);
                fromDefaultRect2 = new Rect(1, 0, 1, 1);
                fromDefaultRect3 = new Rect(1, 1, 1, 1);
                toDefaultRect1 = new Rect(0, 0, 1, 0);
                toDefaultRect2 = new Rect(1, 0, 1, 0);
                toDefaultRect3 = new Rect(1, 1, 1, 0);    
            }
        }

        //绘制矩形的集合
        var rectangleGroup = new GeometryGroup()
        {
            Children = new GeometryCollection()
        {
            new RectangleGeometry(fromDefaultRect1),
            new RectangleGeometry(fromDefaultRect2),
            new RectangleGeometry(fromDefaultRect3)
        }
        };

        //画刷组，将矩阵类画为灰白块状图形
        var drawingBrush = new DrawingBrush()
        {
            TileMode = TileMode.Tile,
            Viewbox = new Rect(0, 0, 2, 2),
            ViewboxUnits = BrushMappingMode.Absolute,
            Viewport = new Rect(0, 0, 0.2, 0.2),
            ViewportUnits = BrushMappingMode.RelativeToBoundingBox,
            Drawing = new GeometryDrawing(Brushes.White, null, rectangleGroup)
        };

        //保存现有的掩码
        if (!_maskSaved)
        {
            // Only the pre-animation mask is kept; later calls skip this until OnCompleted clears
            // the flag.
            _oldBrush = Owner.OpacityMask;
            _maskSaved = true;
        }
        //设置目标点对象掩码
        Owner.OpacityMask = drawingBrush;
        // The animations set no From, so each starts from the Rect its RectangleGeometry currently
        // holds, which is the from rectangle placed in the group.
        double sec = Duration.TotalSeconds;
        var rectAnimation1 = new RectAnimation
        {
            To = toDefaultRect1,
            Duration = TimeSpan.FromSeconds(sec),
            BeginTime = TimeSpan.FromSeconds(0),
            AccelerationRatio = AccelerationRatio,
            DecelerationRatio = DecelerationRatio
        };
        var rectAnimation2 = new RectAnimation
        {
            To = toDefaultRect2,
            Duration = TimeSpan.FromSeconds(sec / 2),
            BeginTime = TimeSpan.FromSeconds(sec / 2),
            AccelerationRatio = AccelerationRatio,
            DecelerationRatio = DecelerationRatio
        };
        var rectAnimation3 = new RectAnimation
        {
            To = toDefaultRect3,
            Duration = TimeSpan.FromSeconds(sec / 2),
            BeginTime = TimeSpan.FromSeconds(0),
            AccelerationRatio = AccelerationRatio,
            DecelerationRatio = DecelerationRatio
        };
        //从有到无
        if (Effect == AnimationEffect.Out)
        {
            // For Out the bottom cells swap their halves: rect2 runs first and rect3 second.
            rectAnimation2.BeginTime = TimeSpan.FromSeconds(0);
            rectAnimation3.BeginTime = TimeSpan.FromSeconds(sec / 2);
        }
        //设置三个矩阵运动，从toDefaultRect1---toDefaultRect3
        Storyboard.SetTarget(rectAnimation1, Owner);
        Storyboard.SetTarget(rectAnimation2, Owner);
        Storyboard.SetTarget(rectAnimation3, Owner);
        // Each path walks DrawingBrush → GeometryDrawing → GeometryGroup → child, so child order
        // in rectangleGroup must match rect1, rect2 and rect3. The brush Viewport of 0.2 relative
        // makes each tile a fifth of the owner's size, giving 5×5 tiles.
        Storyboard.SetTargetProperty(rectAnimation1, new PropertyPath("OpacityMask.Drawing.Geometry.Children[0].Rect"));
        Storyboard.SetTargetProperty(rectAnimation2, new PropertyPath("OpacityMask.Drawing.Geometry.Children[1].Rect"));
        Storyboard.SetTargetProperty(rectAnimation3, new PropertyPath("OpacityMask.Drawing.Geometry.Children[2].Rect"));

        // Clearing first keeps repeated initializations from stacking old animations.
        CustomStoryboard.Children.Clear();
        CustomStoryboard.Children.Add(rectAnimation1);
        CustomStoryboard.Children.Add(rectAnimation2);
        CustomStoryboard.Children.Add(rectAnimation3);
    }

    protected override void OnCompleted()
    {
        // Clears any animation on the OpacityMask property, then restores the saved mask and lets
        // the next run save again.
        Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
        Owner.OpacityMask = _oldBrush;
        _maskSaved = false;
        base.OnCompleted();
    }

    /// <summary>
    /// Extends the base save info with Effect and Direction so SetSaveInfoData can restore them.
    /// </summary>
    protected override AnimationSaveInfo GetSaveInfoData()
    {
        var info = base.GetSaveInfoData();
        info.Effect = Effect;
        info.Direction = Direction;
        return info;
    }

    /// <summary>
    /// Only values present in the save info overwrite the current ones; each assignment raises a
    /// change notification when the value differs.
    /// </summary>
    protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
    {
        if (saveInfo.Direction.HasValue)
        {
            Direction = saveInfo.Direction.Value;
        }

        if (saveInfo.Effect.HasValue)
        {
            Effect = saveInfo.Effect.Value;
        }
        base.SetSaveInfoData(saveInfo);
    }
}
