/*
 * Wipes the owner in or out from two opposite corners by masking it with two rotating linear
 * gradients. InitializeStoryboard saves the owner's mask once, installs a DrawingBrush holding
 * both gradients, and loads two angle animations with the same timing into CustomStoryboard.
 * OnCompleted clears the mask animation, restores the saved mask and resets the saved flag so the
 * next run captures it again. The save-info overrides carry Effect.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 类似双向擦除的动画。
/// </summary>
public class DoubleWipeAnimation : DirectAnimation
{
	/// <summary>
	/// 动画效果。
	/// </summary>
	public AnimationEffect Effect
	{
		get => effect;
		set
		{
			if (effect != value)
			{
				effect = value;
				OnPropertyChanged();
			}
		}
	}

	private AnimationEffect effect = AnimationEffect.In;

	private Brush currentOpacityMask;
	private bool maskSaved;

	internal DoubleWipeAnimation()
	{
	}

	/// <summary>
	/// 实例化一个具有指定所有者的 <see cref="DoubleWipeAnimation"/>。
	/// </summary>
	public DoubleWipeAnimation(UIElement owner) : base(owner) { }

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.InitializeStoryboard"/>
	/// </summary>
	protected override void InitializeStoryboard()
	{
		// White at 0 and transparent from 0.1 on, with the default pad spread, leaves only the
		// first tenth of each gradient axis visible, next to its start corner.
		var gradientBounding1 = new GradientStop { Offset = 0, Color = Colors.White };
		var gradientBounding2 = new GradientStop { Offset = 0.1, Color = Colors.Transparent };
		// Its axis runs along the top edge from the top-left, and because the transform's centre
		// stays at 0,0 the rotation pivots on that corner.
		var lg1 = new LinearGradientBrush
		{
			StartPoint = new Point(0, 0), // TopLeft
			EndPoint = new Point(1, 0), // TopRight
			Transform = new RotateTransform(),
			GradientStops = new GradientStopCollection { gradientBounding1, gradientBounding2 },
		};
		var gradientReverse1 = new GradientStop { Offset = 0, Color = Colors.White };
		var gradientReverse2 = new GradientStop { Offset = 0.1, Color = Colors.Transparent };
		// The mirror of lg1: its axis runs along the bottom edge from the bottom-right, and the
		// rotation pivots on (1,1), the same corner of the unit square both brushes paint.
		var lg2 = new LinearGradientBrush
		{
			StartPoint = new Point(1, 1), // BottomRight
			EndPoint = new Point(0, 1), // BottomLeft
			Transform = new RotateTransform { CenterX = 1, CenterY = 1, },
			GradientStops = new GradientStopCollection { gradientReverse1, gradientReverse2 },
		};

		// Both gradients paint the same unit square inside one DrawingGroup, so the mask is
		// visible wherever either band is white. Each brush has its own RotateTransform, so each
		// animation turns only one of them.
		var mask = new DrawingBrush
		{
			Drawing = new DrawingGroup
			{
				Children = new()
				{
					new GeometryDrawing
					{
						Brush = lg1,
						Geometry = new RectangleGeometry(new(0, 0, 1, 1)),
					},
					new GeometryDrawing
					{
						Brush = lg2,
						Geometry = new RectangleGeometry(new(0, 0, 1, 1)),
					},
				},
			},
		};

		// 双向擦除和斜向擦除都只能使用 OpacityMask，输出的最小帧数是渲染帧数，
		// 并不能够每隔指定的毫秒输出一次，OpacityMask 方案能解决播放中的性能问题
		if (!maskSaved)
		{
			// Captured only on the first call before completion, so initializing again mid-run
			// does not store this mask as the one to restore.
			currentOpacityMask = Owner.OpacityMask;
			maskSaved = true;
		}
		Owner.OpacityMask = mask;

		// Both animations copy Duration and the easing ratios so the two bands move in step.
		var a1 = new DoubleAnimation
		{
			Duration = Duration,
			AccelerationRatio = AccelerationRatio,
			DecelerationRatio = DecelerationRatio,
		};
		var a2 = new DoubleAnimation
		{
			Duration = Duration,
			AccelerationRatio = AccelerationRatio,
			DecelerationRatio = DecelerationRatio,
		};
		// An Effect other than In or Out leaves From and To unset, so the
		// angles do not change.
		switch (Effect)
		{
			case AnimationEffect.In:
				// In rotates both gradients from 0 to -45 degrees together;
				// Out runs the same range backwards.
				a1.From = 0;
				a1.To = -45;
				a2.From = 0;
				a2.To = -45;
				break;
			case AnimationEffect.Out:
				a1.From = -45;
				a1.To = 0;
				a2.From = -45;
				a2.To = 0;
				break;
		}

		Storyboard.SetTarget(a1, Owner);
		// The index picks a child by its place in the DrawingGroup, so Children[0] is lg1 and
		// Children[1] is lg2; reordering the children would swap which brush each animation turns.
		Storyboard.SetTargetProperty(a1, new("OpacityMask.Drawing.Children[0].Brush.Transform.Angle"));

		Storyboard.SetTarget(a2, Owner);
		Storyboard.SetTargetProperty(a2, new("OpacityMask.Drawing.Children[1].Brush.Transform.Angle"));

		// Clearing first keeps repeated initialization from stacking older animations on the
		// storyboard.
		CustomStoryboard.Children.Clear();
		CustomStoryboard.Children.Add(a1);
		CustomStoryboard.Children.Add(a2);
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.OnCompleted"/>
	/// </summary>
	protected override void OnCompleted()
	{
		// Clears OpacityMaskProperty animations before the saved brush is put back, then resets
		// maskSaved so the next InitializeStoryboard captures the owner's mask afresh.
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
		// Adds Effect to the base save data so a reload restores the wipe direction.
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
		// A null saved Effect keeps the current value, and the base data is applied either way.
		if (saveInfo.Effect is { } effect)
		{
			Effect = effect;
		}
		base.SetSaveInfoData(saveInfo);
	}
}
