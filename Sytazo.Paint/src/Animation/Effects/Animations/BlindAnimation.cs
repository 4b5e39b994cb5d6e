using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 模拟百叶窗效果的动画。
/// </summary>
public class BlindAnimation : DirectAnimation
{
	/// <summary>
	/// 动画方向。
	/// </summary>
	[AnimationProperty(AnimationProperty.Direction)]
	public AnimationDirection Direction
	{
		get => direction;
		set
		{
			if (direction == value) return;
			direction = value;
			OnPropertyChanged(nameof(Direction));
		}
	}

	/// <summary>
	/// 表示出现方式。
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

	private AnimationDirection direction = AnimationDirection.Horizontal;

	private Brush currentOpacityMask;
	private bool maskSaved;

	internal BlindAnimation()
	{
	}

	/// <summary>
	/// 实例化一个具有指定所有者的 <see cref="BlindAnimation"/>。
	/// </summary>
	public BlindAnimation(UIElement owner) : base(owner) { }

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.InitializeStoryboard"/>
	/// </summary>
	protected override void InitializeStoryboard()
	{
		var c1 = new GradientStop { Offset = 0, Color = Colors.White };
		var c2 = new GradientStop { Offset = 0.1, Color = Colors.Transparent };
		var lg = new LinearGradientBrush
		{
			MappingMode = BrushMappingMode.RelativeToBoundingBox,
			SpreadMethod = GradientSpreadMethod.Repeat,
			GradientStops = new GradientStopCollection { c1, c2 },
		};

		// 百叶窗只能使用 OpacityMask，输出的最小帧数是渲染帧数，
		// 并不能够每隔指定的毫秒输出一次，OpacityMask 方案能解决播放中的性能问题
		if (!maskSaved)
		{
			currentOpacityMask = Owner.OpacityMask;
			maskSaved = true;
		}
		Owner.OpacityMask = lg;

		var a1 = new DoubleAnimation
		{
			To = 1,
			Duration = Duration,
			AccelerationRatio = AccelerationRatio,
			DecelerationRatio = DecelerationRatio,
		};
		var a2 = new DoubleAnimation
		{
			To = 1,
			Duration = Duration,
			AccelerationRatio = AccelerationRatio,
			DecelerationRatio = DecelerationRatio,
		};
		switch (Effect)
		{
			case AnimationEffect.In:
				// In starts with white at 0 and transparent at 0.1, so each stripe is 10%
				// of the bounding box and SpreadMethod.Repeat tiles it into ten blinds.
				c1.Offset = 0;
				c2.Offset = 0.1;
				// The 20 ms delay on the white stop lets the transparent stop move first, so the
				// two stops never swap order at the start.
				a1.BeginTime = TimeSpan.FromMilliseconds(20);
				break;
			case AnimationEffect.Out:
				// Out reverses the stops so the stripes shrink instead of grow, with
				// the delay moved to the other stop.
				c1.Offset = 0.1;
				c2.Offset = 0;
				a2.BeginTime = TimeSpan.FromMilliseconds(20);
				break;
		}

		switch (Direction)
		{
			case AnimationDirection.Horizontal:
				// EndPoint at 0.1 matches the stop spacing, giving ten horizontal stripes;
				// Vertical gives ten vertical ones.
				lg.StartPoint = new(0, 0);
				lg.EndPoint = new(0, 0.1);
				break;
			case AnimationDirection.Vertical:
				lg.StartPoint = new(0, 0);
				lg.EndPoint = new(0.1, 0);
				break;
		}

		Storyboard.SetTarget(a1, Owner);
		// Property paths index into GradientStops, so the stop order c1 then c2 must stay as
		// built.
		Storyboard.SetTargetProperty(a1, new("OpacityMask.GradientStops[0].Offset"));

		Storyboard.SetTarget(a2, Owner);
		Storyboard.SetTargetProperty(a2, new("OpacityMask.GradientStops[1].Offset"));

		CustomStoryboard.Children.Clear();
		CustomStoryboard.Children.Add(a1);
		CustomStoryboard.Children.Add(a2);
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.OnCompleted"/>
	/// </summary>
	protected override void OnCompleted()
	{
		// Clearing any animation on OpacityMask before restoring it lets the saved mask take
		// effect instead of a held animated value.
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
		info.Direction = Direction;
		return info;
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.SetSaveInfoData"/>
	/// </summary>
	/// <param name="saveInfo"></param>
	protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
	{
		if (saveInfo.Direction is { } direction)
		{
			Direction = direction;
		}
		if (saveInfo.Effect is { } effect)
		{
			Effect = effect;
		}
		base.SetSaveInfoData(saveInfo);
	}
}
