/*
 * A single particle's state. Update turns the time since CreationTime into Age as a fraction of
 * LifeSpan, and it marks the particle expired once Age reaches 1. Otherwise Update moves the
 * particle by Velocity. Setting Opacity clamps it and swaps in a new brush that carries the
 * opacity.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Effect.ParticleSystem
{
	public class Particle
	{
		private double _opacity;

		public Particle()
		{
			Opacity = 1.0;
			CreationTime = Environment.TickCount;
		}

		public int Id { get; set; }
		public Point Position { get; set; }
		public Vector Velocity { get; set; }
		public Size Size { get; set; }
		public SolidColorBrush ColorBrush { get; set; }

		public double Opacity
		{
			get { return _opacity; }
			set
			{
				// Clamped to the range 0–1. For example, 1.4 becomes 1 and -0.2 becomes 0.
				if (value > 1)
					value = 1;
				if (value < 0)
					value = 0.0;

				// A new brush is created rather than changing the current one, because the emitter
				// may share that brush with other particles.
				if (ColorBrush != null)
					ColorBrush = new SolidColorBrush(ColorBrush.Color) {Opacity = value};

				_opacity = value;
			}
		}

		public int CreationTime { get; internal set; }
		public int LifeSpan { get; set; }
		public double Age { get; private set; }

		public bool Expired { get; set; }

		public void Update()
		{
			// Fraction of LifeSpan since construction or the last wake-up. For example, 500 ms after
			// creation with a LifeSpan of 1000 gives 0.5.
			Age = (Environment.TickCount - CreationTime)/(double) LifeSpan;

			// Expired particles keep their last position and are not moved again.
			if (Age >= 1)
			{
				Expired = true;
				return;
			}

			Position += Velocity;
		}
	}
}
