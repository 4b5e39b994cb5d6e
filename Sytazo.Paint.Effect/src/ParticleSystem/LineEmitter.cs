/*
 * Spawns each particle at a random point on a horizontal line that starts at the emitter Position
 * and runs _length units to the right.
 */
using System.Windows;
using Random = System.Random;

namespace Sytazo.Paint.Effect.ParticleSystem
{
	public class LineEmitter : Emitter
	{
		private readonly int _length;
		private readonly Random _random  = new Random();

		public LineEmitter(int length)
		{
			_length = length;
		}

		protected override void ActivateParticle(Particle particle)
		{
			base.ActivateParticle(particle);

			var x = Position.X + _random.NextDouble()*_length;
			var y = Position.Y;

			particle.Position = new Point {X = x, Y = y};
		}
	}
}
