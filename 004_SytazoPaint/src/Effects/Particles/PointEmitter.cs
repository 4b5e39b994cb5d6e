/*
 * Places every activated particle exactly at the emitter's current position, after the base
 * activation has run.
 */
namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// point particle emitter.
    /// </summary>
    public class PointEmitter : Emitter
    {
        protected override void ActivateParticle(Particle particle)
        {
            base.ActivateParticle(particle);

            particle.Position = Position;
        }
    }
}
