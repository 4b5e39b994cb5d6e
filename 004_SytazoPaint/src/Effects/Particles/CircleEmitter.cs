using System;
using System.Windows;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// circle particle emitter.
    /// </summary>
    public class CircleEmitter : Emitter
    {
        /// <summary>
        /// the radius of the circle emitter.
        /// </summary>
        private readonly double _radius;

        /// <summary>
        /// indicate emitter type.
        /// </summary>
        private readonly CircleType _type;

        /// <summary>
        /// random number used to calculate particle release angle.
        /// </summary>
        private readonly Random _random = new Random();

        public CircleEmitter(double radius, CircleType type)
        {
            _radius = radius;
            _type = type;
        }

        protected override void ActivateParticle(Particle particle)
        {
            // define the emit direction by emit type.
            base.ActivateParticle(particle);

            // the emit angle and distance from the center.
            var teta = _random.NextDouble()*Math.PI*2;
            var length = _radius;

            switch (_type)
            {
                case CircleType.RadialSpread:

                    // transition length is 0 - _radius.
                    length = _random.NextDouble() * _radius;

                    break;

                case CircleType.CentralInward:

                    var destX = -Math.Cos(teta) * length;
                    var destY = -Math.Sin(teta) * length;

                    var newVelocity = new Vector(destX, destY);
                    newVelocity.Normalize();

                    particle.Velocity = newVelocity * particle.Velocity.Length;

                    break;
            }

            particle.Position = new Point(Position.X + Math.Cos(teta) * length, Position.Y + Math.Sin(teta) * length);
        }
    }
}
