/*
 * Spawns every particle at the emitter's current Position and keeps the base randomized
 * properties.
 */
using System.Windows;

namespace Sytazo.Paint.Effect.ParticleSystem
{
	public class PointEmitter : Emitter
	{
		protected override void ActivateParticle(Particle particle)
		{
			base.ActivateParticle(particle);
			particle.Position = Position;
		}
	}
}
