/*
 * Runs an animation through a WPF storyboard: Begin asks the subclass to rebuild the storyboard's
 * children from the current settings, applies BeginTime as a delay and starts it, and the
 * storyboard's Completed event is forwarded to OnCompleted.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// 直接动画
	/// </summary>
	public abstract class DirectAnimation : Animation
	{
		protected DirectAnimation(){Initialize();}

		protected DirectAnimation(UIElement owner) : base(owner){Initialize();}

		protected Storyboard CustomStoryboard { get; set; }

		public override void Begin()
		{
			InitializeStoryboard();
			CustomStoryboard.BeginTime = BeginTime;
			CustomStoryboard.Begin();
		}

		public override void Stop()
		{
			CustomStoryboard.Stop();
		}

		protected abstract void InitializeStoryboard();

		private void Initialize()
		{
			CustomStoryboard = new Storyboard();
			CustomStoryboard.Completed += (sender, e) =>
			{
				OnCompleted();
			};
		}				
	}
}
