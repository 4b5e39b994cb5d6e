/*
 * Wipes the owner in or out diagonally by masking it with one linear gradient whose rotation is
 * animated. InitializeStoryboard saves the owner's mask once, installs the gradient and loads a
 * single angle animation into CustomStoryboard. OnCompleted clears the mask animation and restores
 * the saved mask. The save-info overrides carry Effect.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 斜角擦除方式淡入淡出的动画。
/// </summary>
public class RotationWipeAnimaiton : DirectAnimation
{
	/// <summary>
	/// 动画效果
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

	internal RotationWipeAnimaiton()
	{
	}

	/// <summary>
	/// 实例化一个具有指定所有者的 <see cref="RotationWipeAnimaiton"/>。
	/// </summary>
	public RotationWipeAnimaiton(UIElement owner) : base(owner) { }

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.InitializeStoryboard"/>
	/// </summary>
	protected override void InitializeStoryboard()
	{
		// Only the first tenth of the gradient axis is white; past 0.1 the default pad spread
		// keeps it transparent.
		var c1 = new GradientStop { Offset = 0, Color = Colors.White };
		var c2 = new GradientStop { Offset = 0.1, Color = Colors.Transparent };
		// The axis starts along the top edge, and turning the transform swings it around the
		// top-left corner.
		var lg = new LinearGradientBrush
		{
			StartPoint = new Point(0, 0), // TopLeft
			EndPoint = new Point(1, 0), // TopRight
			Transform = new RotateTransform { Angle = 0 },
			GradientStops = new GradientStopCollection { c1, c2 },
		};

		// 双向擦除和斜向擦除都只能使用 OpacityMask，输出的最小帧数是渲染帧数，
		// 并不能够每隔指定的毫秒输出一次，OpacityMask 方案能解决播放中的性能问题
		if (!maskSaved)
		{
			// Saved only once per run, so initializing again does not capture this gradient as the
			// mask to restore.
			currentOpacityMask = Owner.OpacityMask;
			maskSaved = true;
		}
		Owner.OpacityMask = lg;
		// The animation copies Duration and the easing ratios, so the wipe follows the shared
		// timing settings.
		var a2 = new DoubleAnimation
		{
			Duration = Duration,
			AccelerationRatio = AccelerationRatio,
			DecelerationRatio = DecelerationRatio,
		};
		switch (Effect)
		{
			// In rotates from 0 to -90 degrees about the top-left corner; Out
			// runs from -90 back to 0.
			case AnimationEffect.In:
				a2.From = 0;
				a2.To = -90;
				break;
			case AnimationEffect.Out:
				a2.From = -90;
				a2.To = 0;
				break;
		}

		Storyboard.SetTarget(a2, Owner);
		// The path resolves through the gradient just assigned as OpacityMask, so that assignment
		// must come before the storyboard runs.
		Storyboard.SetTargetProperty(a2, new ("OpacityMask.Transform.Angle"));

		// Clearing first keeps repeated initialization from stacking older animations on the
		// storyboard.
		CustomStoryboard.Children.Clear();
		CustomStoryboard.Children.Add(a2);
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.OnCompleted"/>
	/// </summary>
	protected override void OnCompleted()
	{
		// Clears OpacityMaskProperty animations, restores the saved mask and resets maskSaved so
		// the next run captures the owner's mask again.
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
		// A null saved Effect leaves the current Effect unchanged, and the base data is applied
		// either way.
		if (saveInfo.Effect is { } effect)
		{
			Effect = effect;
		}
		base.SetSaveInfoData(saveInfo);
	}
}
