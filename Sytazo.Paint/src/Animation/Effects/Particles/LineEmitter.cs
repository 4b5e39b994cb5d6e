/*
 * Emits particles at a random point along a horizontal segment running rightward from the
 * emitter's Position.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class LineEmitter : Emitter
    {
        private readonly Random rnd = new Random();
        private readonly int length;

        public LineEmitter(int length)
        {
            this.length = length;
        }

        protected override void ActivateParticle(Particle particle)
        {
            base.ActivateParticle(particle);
            // NextDouble is in [0, 1), so X falls in [Position.X, Position.X + length) and Y stays
            // at the emitter's height.
            particle.Position = new Point
            {
                X = this.Position.X + this.rnd.NextDouble() * this.length,
                Y = this.Position.Y
            };
        }
    }
}
