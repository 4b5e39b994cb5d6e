using System;
using System.Windows;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 包含动画幅度属性的动画基类。
/// </summary>
public abstract class MagnitudeAnimation : DirectAnimation
{
	/// <summary>
	/// 指示动画是否兼容使用频率的旧方式修改动画重复次数。
	/// </summary>
	protected bool IsFrequencyCompatibility = false;

	internal MagnitudeAnimation()
	{
	}

	/// <summary>
	/// 实例化一个 <see cref="MagnitudeAnimation"/>。
	/// </summary>
	/// <param name="owner"></param>
	public MagnitudeAnimation(UIElement owner) : base(owner)
	{
	}

	/// <summary>
	/// <inheritdoc cref="InertiaAnimation.Magnitude" path="/summary"/>
	/// </summary>
	[AnimationProperty(AnimationProperty.Magnitude)]
	public AnimationMagnitude Magnitude
	{
		get => mMagnitude;
		set
		{
			if (value == mMagnitude) return;
			mMagnitude = value;
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Medium is the default when a saved file carries neither a magnitude nor a usable frequency.
	/// </summary>
	private AnimationMagnitude mMagnitude = AnimationMagnitude.Medium;

	/// <summary>
	/// 动画效果重复的次数。
	/// </summary>
	public abstract double RepeatTimes { get; }

	/// <summary>
	/// 一次弱值的毫秒数
	/// </summary>
	protected const double OnceWeakMilliseconds = 400;

	/// <summary>
	/// 一次中值的毫秒数
	/// </summary>
	protected const double OnceMediumMilliseconds = 200;

	/// <summary>
	/// 一次强值的毫秒数
	/// </summary>
	protected const double OnceStrongMilliseconds = 100;

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.GetSaveInfoData"/>
	/// </summary>
	protected override AnimationSaveInfo GetSaveInfoData()
	{
		var info = base.GetSaveInfoData();
		if (IsFrequencyCompatibility)
		{
			// Frequency is written only for animations that opt into the legacy format, so older
			// readers still get a repeat count.
			info.Frequency = RepeatTimes;
		}
		info.Magnitude = Magnitude;
		return info;
	}

	/// <summary>
	/// <inheritdoc cref="DirectAnimation.SetSaveInfoData"/>
	/// </summary>
	/// <param name="saveInfo"></param>
	protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
	{
		if (saveInfo.Magnitude is {} magnitude)
		{
			Magnitude = magnitude;
		}
		else if (IsFrequencyCompatibility)
		{
			// 解析旧版的频率信息，为了解决不同动画的一次时长不一样的问题，直接尝试解析一次时长
			if (saveInfo.Frequency is {} frequency)
			{
				// Legacy frequency is rounded to a whole repeat count and raised to at least 1, so
				// a stored 0 or 0.4 still gives a usable divisor below.
				var frequencyValue = Math.Round(frequency);
				// 如果频率小于 1，那么按 1 处理
				if (frequencyValue < 1) frequencyValue = 1;
				var onceMillisecond = Duration.TotalMilliseconds;
				// A duration of 1 ms or less is read as an Auto duration; Magnitude then keeps its
				// current value, and the rest of the saved data is still applied below.
				if (onceMillisecond <= 1)
				{
					// Auto 动画的情况
				}
				// A once-duration in (100, 200] ms maps to Medium whatever the frequency; for
				// example 150 ms stays Medium even with frequency 5.
				else if (onceMillisecond <= OnceMediumMilliseconds && onceMillisecond > OnceStrongMilliseconds)
				{
					// 如果是中值范围，那么不变化
					Magnitude = AnimationMagnitude.Medium;
				}
				// 如果一次毫秒数小于 100
				else if (onceMillisecond / frequencyValue <= OnceStrongMilliseconds)
				{
					// 此时等于重复次数大于等于 2 的情况，也就是强值
					Magnitude = AnimationMagnitude.Strong;
				}
				else
				{
					Magnitude = AnimationMagnitude.Weak;
				}
			}
		}
		// Base runs after Magnitude is set. The legacy branch already reads the saved Duration,
		// which Animation.SetSaveInfo applies before it calls this method.
		base.SetSaveInfoData(saveInfo);
	}
}
