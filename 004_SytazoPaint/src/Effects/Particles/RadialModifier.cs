using System;
using System.Windows;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// emitter modifier who affects particle's activation.
    /// </summary>
    public class RadialModifier : Modifier
    {
        /// <summary>
        /// radial center point of this modifier.
        /// </summary>
        private readonly Point _origin;

        /// <summary>
        /// the radial of this particle emitter.
        /// </summary>
        private readonly double _radius;

        public RadialModifier(Point origin, double radius)
        {
            _origin = origin;
            _radius = radius;
        }

        public override void UpdateEmitter(Emitter emitter, double time)
        {
            // modifies emitter position from start.
            emitter.Position = new Point
            {
                X = _origin.X + Math.Cos(2 * Math.PI * time) * _radius * time,
                Y = _origin.Y + Math.Sin(2 * Math.PI * time) * _radius * time
            };
        }
    }
}
