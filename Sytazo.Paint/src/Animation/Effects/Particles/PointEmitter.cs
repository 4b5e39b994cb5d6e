/*
 * Emits every particle at the emitter's current Position, after the base activation has run.
 */
namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class PointEmitter : Emitter
    {
        protected override void ActivateParticle(Particle particle)
        {
            base.ActivateParticle(particle);
            particle.Position = this.Position;
        }
    }
}
