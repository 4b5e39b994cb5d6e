using System.Windows;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// particle modifier who affect the particle's velocity.
    /// </summary>
    public class ForceModifier : Modifier
    {
        /// <summary>
        /// gets current force directio and magnitude.
        /// </summary>
        private readonly Vector _force;

        public ForceModifier(Vector force)
        {
            _force = force;
        }

        public override void UpdateParticle(Particle particle, double time)
        {
            particle.Velocity += _force;
        }
    }
}
