/*
 * Places each new particle on a circle around the emitter Position at a random angle. The
 * CircleType chooses how the distance is picked and whether the velocity is turned toward the
 * centre.
 */
using System;
using System.Windows;
using Random = System.Random;

namespace Sytazo.Paint.Effect.ParticleSystem
{
	public class CircleEmitter : Emitter
	{
		private readonly double _radius;
		private readonly CircleType _type;
		private readonly Random _random = new Random();

		public CircleEmitter(double radius, CircleType type)
		{
			_radius = radius;
			_type = type;
		}

		protected override void ActivateParticle(Particle particle)
		{
			base.ActivateParticle(particle);

			// The angle is uniform over the full turn, from 0 up to 2π.
			double angle = _random.NextDouble()*Math.PI*2.0;
			double radius = _radius;

			switch (_type)
			{
				// The distance is drawn from 0 up to _radius, so particles fill the disc instead
				// of lying only on its rim.
				case CircleType.RadialSpread:
					radius = _random.NextDouble()*_radius;
					break;
				case CircleType.CentralInward:
					// Points from the spawn point back toward Position, keeping the base speed.
					double xPos = -Math.Cos(angle)*radius;
					// Any other type, such as Ring, keeps the full _radius, so particles lie on
					// the rim.
					double yPos = -Math.Sin(angle)*radius;

					var vector = new Vector(xPos, yPos);
					vector.Normalize();
					// Only the direction changes. The speed from the base randomization is kept,
					// and a zero velocity stays zero.
					particle.Velocity = vector*particle.Velocity.Length;
					break;
			}

			// The spawn point is recomputed from the same angle and the chosen radius, so an
			// inward velocity points back toward Position.
			particle.Position = new Point(Position.X + Math.Cos(angle)*radius,
			                              Position.Y + Math.Sin(angle)*radius);
		}
	}
}
