using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// each single particle.
    /// </summary>
    public class Particle
    {
        /// <summary>
        /// particle id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// current particles position.
        /// </summary>
        public Point Position { get; set; }

        /// <summary>
        /// current particles velocity.
        /// </summary>
        public Vector Velocity { get; set; }

        /// <summary>
        /// the size of the particle.
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// particle color.
        /// </summary>
        public SolidColorBrush ColorBrush { get; set; }

        private double _opacity;

        /// <summary>
        /// opacity (from 0.0 - 1.0) of the particle.
        /// </summary>
        public double Opacity
        {
            get { return _opacity; }
            set
            {
                if (value > 1.0)
                {
                    value = 1.0;
                }

                if (value < 0.0)
                {
                    value = 0.0;
                }

                if (ColorBrush != null)
                {
                    ColorBrush = new SolidColorBrush(ColorBrush.Color)
                    {
                        Opacity = value,
                    };
                }

                _opacity = value;
            }
        }

        /// <summary>
        ///  particles creation tick count.
        /// </summary>
        public int CreationTime { get; internal set; }

        /// <summary>
        /// gets or sets this particle life span (in ms).
        /// </summary>
        public int LifeSpan { get; set; }

        /// <summary>
        /// gets  age of this particle. [0.0, 1.0] if available. > 1.0 indicating an expired particle.
        /// </summary>
        public double Age { get; private set; }

        /// <summary>
        /// gets or sets a value indicating whether this instance is expired.
        /// </summary>
        public bool Expired { get; set; }

        public Particle()
        {
            Opacity = 1.0;

            CreationTime = Environment.TickCount;
        }

        /// <summary>
        /// updates this particle.
        /// </summary>
        public void Update()
        {
            //rest particle age based on this particle's life span.
            Age = (Environment.TickCount - CreationTime) / (double)LifeSpan;

            //if this particle is dead, do not update it.
            if (Age >= 1.0)
            {
                Expired = true;
                return;
            }

            //update this particle's position based on current velocity.
            Position += Velocity;
        }
    }
}
