/*
 * Base for per-update hooks on emitters and particles. Both hooks do nothing unless a subclass
 * overrides them.
 */
namespace Sytazo.Paint.Effect.ParticleSystem
{
	public abstract class Modifier
	{
		public virtual void UpdateEmitter(Emitter emitter, double time)
		{
		}

		public virtual void UpdateParticle(Particle particle, double time)
		{
		}
	}
}
