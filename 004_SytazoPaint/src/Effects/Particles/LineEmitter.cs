using System;
using System.Windows;


namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// liner particle emitter.
    /// </summary>
    public class LineEmitter : Emitter
    {
        /// <summary>
        /// the length of the liner emitter.
        /// </summary>
        private readonly int _length;

        /// <summary>
        /// random number used to calculate particle release position.
        /// </summary>
        private readonly Random _random = new Random();

        public LineEmitter(int length)
        {
            _length = length;
        }

        protected override void ActivateParticle(Particle particle)
        {
            base.ActivateParticle(particle);

            particle.Position = new Point
            {
                X = Position.X + _random.NextDouble() * _length,
                Y = Position.Y
            };
        }
    }
}
