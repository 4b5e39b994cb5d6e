/*
 * Adds a fixed vector to a particle's velocity on each update, ignoring time, so the push builds
 * up with every tick.
 */
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class ForceModifier : Modifier
    {
        private readonly Vector force;

        public ForceModifier(Vector force)
        {
            this.force = force;
        }

        public override void UpdateParticle(Particle particle, double time)
        {
            particle.Velocity += force;
        }
    }
}
