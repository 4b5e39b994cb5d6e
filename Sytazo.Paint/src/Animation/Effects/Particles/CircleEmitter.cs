/*
 * Emits particles around a circle centred on the emitter's Position at a random angle. The base
 * activation runs first, and the position is then overwritten according to the chosen CircleType.
 * CentralInward also turns each particle's velocity to point toward the centre.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class CircleEmitter : Emitter
    {
        private readonly Random rnd = new Random();
        private readonly double radius;
        private readonly CircleType emissionMode;

        public CircleEmitter(double radius, CircleType type)
        {
            this.radius = radius;
            emissionMode = type;
        }

        protected override void ActivateParticle(Particle particle)
        {
            base.ActivateParticle(particle);
            var angle = rnd.NextDouble() * Math.PI * 2;
            var r = radius;
            // Any mode without a case here keeps r equal to radius, which places the particle
            // exactly on the circle's edge.
            switch (emissionMode)
            {
                case CircleType.RadialSpread:
                    // The distance is uniform in [0, radius), so particles cluster more densely
                    // near the centre than an area-uniform spread would.
                    r = rnd.NextDouble() * radius;
                    break;
                case CircleType.CentralInward:
                    // Builds the vector from the placed point back to the centre. For example, at
                    // angle 0 the point sits at (X + r, Y), and the direction normalises to (-1,
                    // 0).
                    var cpRef = -Math.Cos(angle) * r;
                    var cpGef = -Math.Sin(angle) * r;
                    var vector = new Vector(cpRef, cpGef);
                    vector.Normalize();
                    // The existing speed is kept along that direction.
                    particle.Velocity = vector * particle.Velocity.Length;
                    break;
            }

            particle.Position = new Point
            {
                X = Position.X + Math.Cos(angle) * r,
                Y = Position.Y + Math.Sin(angle) * r
            };
        }
    }
}
