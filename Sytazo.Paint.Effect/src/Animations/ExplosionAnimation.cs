/*
 * Draws a burst of particles centred on the owner element. Begin first calls
 * InitializeParticleEngine, which builds one ring emitter and fills it with particles. After that,
 * each render advances the engine one step and paints every live particle as an ellipse in the
 * particle's current colour and opacity.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Effect.ParticleSystem;

namespace Sytazo.Paint.Effect.Animations
{
	/// <summary>
	/// A fire explosion animation
	/// </summary>
	public class ExplosionAnimation : ParticleAnimation
	{
		/// <summary>
		/// A single brush is reused for drawing. Each particle's colour and opacity are copied into
		/// it just before that particle is drawn.
		/// </summary>
		private readonly SolidColorBrush _brush = new SolidColorBrush(Colors.Red);

		internal ExplosionAnimation()
		{
		}

		/// <summary>
		/// Constructor for ExplosionAnimation
		/// </summary>
		/// <param name="owner">A FrameworkElement</param>
		public ExplosionAnimation(FrameworkElement owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Override OnRendering. this is where the animation occured.
		/// </summary>
		protected override void OnRendering(DrawingContext drawingContext, Size size)
		{
			// A time of 0 is passed. It only reaches the modifiers, and the two used here read
			// particle.Age, not time.
			ParticleEngine.Update(0);
			var hostCenter = new Point(size.Width/2, size.Height/2);
			foreach (Emitter emitter in ParticleEngine.Emitters)
				foreach (Particle particle in emitter.ActiveParticles)
				{
					_brush.Color = particle.ColorBrush.Color;
					_brush.Opacity = particle.Opacity;
					Point position = particle.Position;
					// Particle positions are relative to the emitter origin (0,0), so shifting by
					// the host centre puts the ring in the middle of the element.
					position.Offset(hostCenter.X, hostCenter.Y);
					// The clone keeps this particle's colour and opacity fixed, because _brush is
					// changed again for the next particle.
					drawingContext.DrawEllipse(_brush.CloneCurrentValue(), null,
					                           position, particle.Size.Width, particle.Size.Height);
				}
		}

		protected override void InitializeParticleEngine()
		{
			// Randomize spreads a value by half its tolerance each way. LifeSpan with tolerance
			// equal to Duration gives 0.5 to 1.5 times Duration. Velocity X ranges over -7 to 3,
			// and Y, with the negative tolerance, over 3 down to -7.
			var emitter = new CircleEmitter(50, CircleType.Ring)
				{
					MaxParticleCount = 500,
					LifeSpan = Duration.TotalMilliseconds,
					LifeSpanTolerance = Duration.TotalMilliseconds,
					Velocity = new Vector(-2, -2),
					VelocityTolerance = new Vector(10, -10),
					Size = new Size(3, 3),
					ColorBrush = _brush
				};
			emitter.Modifiers.Add(new OpacityModifier());
			emitter.Modifiers.Add(new ColorModifier(new SolidColorBrush(Colors.Orange), new SolidColorBrush(Colors.Red)));

			// Clearing first keeps repeated Begin calls from stacking emitters. Initialize then
			// creates all 500 particles at once.
			ParticleEngine.Emitters.Clear();
			ParticleEngine.Emitters.Add(emitter);
			ParticleEngine.Initialize();
		}
	}
}
