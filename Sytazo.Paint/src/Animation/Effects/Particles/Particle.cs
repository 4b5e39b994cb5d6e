using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    /// <summary>
    /// A dot with a position, velocity, size, brush and opacity. Its age is measured against
    /// LifeSpan in milliseconds from the moment it was constructed or last woken up.
    /// </summary>
    public class Particle
    {
        private double opacity;

        public int Id { get; set; }

        public Point Position { get; set; }

        public Vector Velocity { get; set; }

        public Size Size { get; set; }

        public SolidColorBrush ColorBrush { get; set; }

        public double Opacity
        {
            get => opacity;
            set
            {
                // Values are clamped to 0..1, so modifiers may pass any result, such as a negative
                // sine.
                if (value > 1)
                    value = 1;
                if (value < 0)
                    value = 0;

                // The brush is replaced rather than changed, so a brush shared with other
                // particles keeps its opacity.
                if (ColorBrush != null)
                {
                    ColorBrush = new SolidColorBrush(ColorBrush.Color) { Opacity = value };
                }

                opacity = value;
            }
        }

        public int CreationTime { get; internal set; }

        public int LifeSpan { get; set; }

        public double Age { get; private set; }

        public bool Expired { get; set; }

        public Particle()
        {
            // ColorBrush is still null here, so only the field is set.
            Opacity = 1;
            CreationTime = System.Environment.TickCount;
        }

        public void Update()
        {
            // Age is the fraction of LifeSpan used: 500 ms after creation with LifeSpan 2000, Age
            // is 0.25.
            Age = (System.Environment.TickCount - CreationTime) / (double)LifeSpan;
            if (Age >= 1)
            {
                // An expired particle stops moving; it is not removed here.
                Expired = true;
                return;
            }
            Position += Velocity;
        }
    }
}
