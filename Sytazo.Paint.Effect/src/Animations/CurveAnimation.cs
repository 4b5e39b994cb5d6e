/*
 * A path animation that adds only an owner constructor to PathAnimation.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// 曲线动画
	/// </summary>
	public class CurveAnimation : PathAnimation
	{
		internal CurveAnimation(){}

		public CurveAnimation(UIElement owner) : base(owner)
		{
		}
	}
}
