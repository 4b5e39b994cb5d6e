/*
 * Moves the emitter along an outward spiral. It makes one full turn as time runs from 0 to 1,
 * while its distance from the origin grows linearly up to radius.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public class RadialModifier : Modifier
    {
        private readonly Point origin;
        private readonly double radius;

        public RadialModifier(Point origin, double radius)
        {
            this.origin = origin;
            this.radius = radius;
        }

        public override void UpdateEmitter(Emitter emitter, double time)
        {
            // For example, time 0.25 gives angle π/2 and distance radius/4, which places the
            // emitter at (origin.X, origin.Y + radius/4).
            emitter.Position = new Point
            {
                X = origin.X + Math.Cos(Math.PI * 2 * time) * radius * time,
                Y = origin.Y + Math.Sin(Math.PI * 2 * time) * radius * time,
            };
        }
    }
}
