/*
 * Plays a diamond-pattern reveal or hide on the owner by replacing its OpacityMask with a tiled
 * white square and animating that square's rotation. InitializeStoryboard saves the owner's own
 * mask once, installs the new brush and loads one angle animation into CustomStoryboard.
 * OnCompleted clears the mask animation, puts the saved mask back and resets the saved flag. The
 * save-info overrides carry Effect.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 钻石形淡入方式的动画。
/// </summary>
public class DiamondAnimation : DirectAnimation
{
	/// <summary>
	/// 获取或设置钻石形的大小。
	/// </summary>
	public Size DiamondSize
	{
		get => diamondSize;
		set
		{
			diamondSize = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// 动画顺序。
	/// </summary>
	public AnimationEffect Effect
	{
		get => effect;
		set
		{
			if (effect == value) return;
			effect = value;
			OnPropertyChanged();
		}
	}

	private AnimationEffect effect = AnimationEffect.In;

	private Size diamondSize = new(15, 15);

	private Brush currentOpacityMask;

	private bool maskSaved;

	internal DiamondAnimation()
	{
	}

	/// <summary>
	/// 实例化一个具有指定所有者的 <see cref="DiamondAnimation"/>。
	/// </summary>
	public DiamondAnimation(UIElement owner) : base(owner) { }

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.InitializeStoryboard"/>
	/// </summary>
	protected override void InitializeStoryboard()
	{
		// The square spans -1 to 1 and pivots on (1,1), while the viewbox shows only 0 to 1. At 0
		// degrees it covers the whole viewbox; at 90 degrees it lies at x 1 to 3, y -1 to 1 and
		// covers none of it, so the angle sets how much of each tile is white.
		var transform = new RotateTransform
		{
			CenterX = 1,
			CenterY = 1,
			Angle = 90,
		};
		// Each tile is DiamondSize in the owner's own units, and FlipXY mirrors neighbouring tiles
		// so their white corners meet as diamonds.
		var drawing = new DrawingBrush
		{
			ViewportUnits = BrushMappingMode.Absolute,
			Viewport = new Rect(0, 0, DiamondSize.Width, DiamondSize.Height),
			TileMode = TileMode.FlipXY,
			Viewbox = new Rect(0, 0, 1, 1),
			ViewboxUnits = BrushMappingMode.Absolute,
			Drawing = new GeometryDrawing
			{
				Brush = Brushes.White,
				Geometry = new RectangleGeometry(new(-1, -1, 2, 2))
				{
					Transform = transform,
				},
			},
		};
		// Only the first call before completion captures the owner's mask, so initializing again
		// does not store this animation's own brush as the mask to restore.
		if (!maskSaved)
		{
			currentOpacityMask = Owner.OpacityMask;
			maskSaved = true;
		}
		Owner.OpacityMask = drawing;
		var a2 = new DoubleAnimation
		{
			Duration = Duration,
			AccelerationRatio = AccelerationRatio,
			DecelerationRatio = DecelerationRatio,
			From = Effect == AnimationEffect.In ? 90 : 0,
			To = Effect == AnimationEffect.In ? 0 : 90,
		};

		Storyboard.SetTarget(a2, Owner);
		// The path resolves through the brush assigned above, so the mask must be installed before
		// the storyboard starts.
		Storyboard.SetTargetProperty(a2, new("OpacityMask.(DrawingBrush.Drawing).(GeometryDrawing.Geometry).(RectangleGeometry.Transform).(RotateTransform.Angle)"));

		CustomStoryboard.Children.Clear();
		CustomStoryboard.Children.Add(a2);
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.OnCompleted"/>
	/// </summary>
	protected override void OnCompleted()
	{
		// Clears OpacityMaskProperty animations before the saved brush is restored; resetting
		// maskSaved lets the next run capture the owner's mask again.
		Owner.BeginAnimation(UIElement.OpacityMaskProperty, null);
		Owner.OpacityMask = currentOpacityMask;
		maskSaved = false;
		base.OnCompleted();
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.GetSaveInfoData"/>
	/// </summary>
	/// <returns></returns>
	protected override AnimationSaveInfo GetSaveInfoData()
	{
		var info = base.GetSaveInfoData();
		info.Effect = Effect;
		return info;
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.SetSaveInfoData"/>
	/// </summary>
	/// <param name="saveInfo"></param>
	protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
	{
		// A null saved Effect leaves the current Effect unchanged.
		if (saveInfo.Effect is { } effect)
		{
			Effect = effect;
		}
		base.SetSaveInfoData(saveInfo);
	}
}
