/*
 * Base for attached animations that draw from a ParticleEngine. The engine is created once per
 * instance, and each Begin calls the subclass's InitializeParticleEngine before starting the base
 * animation, so every run gets its particles repopulated.
 */
using System.Windows;
using Sytazo.Paint.Effect.ParticleSystem;

namespace Sytazo.Paint.Effect.Animations
{
	public abstract class ParticleAnimation: AttachedAnimation
	{
		private readonly ParticleEngine _particleEngine;

		protected abstract void InitializeParticleEngine();

		protected ParticleEngine ParticleEngine
		{
			get { return _particleEngine; }
		}

		internal ParticleAnimation()
		{
			_particleEngine = new ParticleEngine();
		}

		/// <summary>
		/// Protected constructor for ParticleAnimation
		/// </summary>
		/// <param name="owner">Animation owner</param>
		protected ParticleAnimation(FrameworkElement owner)
			: base(owner)
		{
			_particleEngine = new ParticleEngine();
		}

		/// <summary>
		/// Begins the animation
		/// </summary>
		public override void Begin()
		{
			// Runs before base.Begin so the engine already has its particles when the first frame
			// renders.
			InitializeParticleEngine();
			base.Begin();
		}
	}
}
