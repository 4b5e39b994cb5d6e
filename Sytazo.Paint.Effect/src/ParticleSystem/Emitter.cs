/*
 * Keeps a fixed pool of particles in two FIFO queues: active ones are updated and drawn, and
 * expired ones wait to be reused. Initialize fills the active queue with MaxParticleCount new
 * particles. Each Update first lets the modifiers adjust the emitter, then steps each active
 * particle and applies the modifiers to those still alive, then moves expired particles from the
 * front of the queue. WakeUpParticles moves particles back from the expired queue and
 * re-randomizes them. Subclasses choose the spawn position by overriding ActivateParticle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Random = System.Random;

namespace Sytazo.Paint.Effect.ParticleSystem
{
	public abstract class Emitter
	{
		private readonly Random _random = new Random();

		protected Emitter()
		{
			_random = new Random();
			Modifiers = new List<Modifier>();
			Size = new Size(5.0, 5.0);
			SizeTolerance = new Size(0.0, 0.0);

			LifeSpan = 0;
			LifeSpanTolerance = 0;

			Velocity = new Vector(0.0, 0.0);
			VelocityTolerance = new Vector(0.0, 0.0);

			Position = new Point(0, 0);
			ColorBrush = Brushes.Black;

			MaxParticleCount = 0;
			ActiveParticles = new Queue<Particle>();
			ExpiredParticles = new Queue<Particle>();
		}

		/// <summary>
		/// Applied in list order, first to the emitter and then to each live particle on every
		/// Update.
		/// </summary>
		public List<Modifier> Modifiers;

		/// <summary>
		/// Stays 0 until set. Initialize then creates no particles.
		/// </summary>
		public int MaxParticleCount { get; set; }

		public Queue<Particle> ActiveParticles { get; internal set; }
		public Queue<Particle> ExpiredParticles { get; internal set; }

		public Size Size { get; set; }
		public Size SizeTolerance { get; set; }

		public Vector Velocity { get; set; }

		public Vector VelocityTolerance { get; set; }

		public Point Position { get; set; }
		public SolidColorBrush ColorBrush { get; set; }
		/// <summary>
		/// Measured in milliseconds, because Particle.Age compares it with Environment.TickCount
		/// differences.
		/// </summary>
		public double LifeSpan { get; set; }
		public double LifeSpanTolerance { get; set; }

		/// <summary>
		/// Lists active particles first, then expired ones.
		/// </summary>
		public IEnumerable<Particle> AllParticles
		{
			get
			{
				foreach (Particle p in ActiveParticles)
					yield return p;
				foreach (Particle p in ExpiredParticles)
					yield return p;
			}
		}

		protected Particle ProduceParticle()
		{
			var particle = new Particle();
			ActivateParticle(particle);
			return particle;
		}

		protected virtual void ActivateParticle(Particle particle)
		{
			// The cast truncates. For example, 1499.7 becomes 1499.
			particle.LifeSpan = (int) Randomize(LifeSpan, LifeSpanTolerance);
			particle.Size = Randomize(Size, SizeTolerance);
			particle.Velocity = Randomize(Velocity, VelocityTolerance);
			particle.ColorBrush = ColorBrush;
		}

		internal void Initialize()
		{
			// Replaces both queues, so particles from an earlier run are dropped.
			ActiveParticles = new Queue<Particle>(MaxParticleCount);
			ExpiredParticles = new Queue<Particle>(MaxParticleCount);

			for (var i = 0; i < MaxParticleCount; i++)
				ActiveParticles.Enqueue(ProduceParticle());
		}

		internal void Update(double time)
		{
			foreach (Modifier modifier in Modifiers)
				modifier.UpdateEmitter(this, time);

			// Particles are stepped by calls, not by elapsed time, so each Update moves a particle
			// by exactly its Velocity.
			foreach (Particle particle in ActiveParticles)
			{
				particle.Update();

				if (!particle.Expired)
					foreach (Modifier modifier in Modifiers)
						modifier.UpdateParticle(particle, time);
			}

			// Only expired particles at the front are moved. One behind a live particle stays
			// active until every particle ahead of it has expired.
			while (ActiveParticles.Count > 0)
			{
				if (!ActiveParticles.Peek().Expired)
					break;
				ExpiredParticles.Enqueue(ActiveParticles.Dequeue());
			}
		}

		internal void WakeUpParticles(int dischargeCount)
		{
			// Never wakes more than are waiting. A count of 0 or less wakes none.
			var toWakeUpCount = Math.Min(ExpiredParticles.Count, dischargeCount);
			for (var i = 0; i < toWakeUpCount; i++)
			{
				Particle wokenUpParticle = ExpiredParticles.Peek();
				wokenUpParticle.Expired = false;
				// Resetting the creation time restarts Age at 0, so the particle is not expired
				// again on the next Update.
				wokenUpParticle.CreationTime = Environment.TickCount;
				ActivateParticle(wokenUpParticle);
				ActiveParticles.Enqueue(ExpiredParticles.Dequeue());
			}
		}

		protected Color Randomize(Color startColor, Color endColor)
		{
			// Interpolates each channel, alpha included, by the same random fraction between the
			// two colours.
			return startColor + (endColor - startColor) * (float) _random.NextDouble();
		}

		protected Size Randomize(Size value, Size tolerance)
		{
			return new Size
			{
				Width = Randomize(value.Width, tolerance.Width),
				Height = Randomize(value.Height, tolerance.Height)
			};
		}

		protected Vector Randomize(Vector value, Vector tolerance)
		{
			return new Vector
			{
				X = Randomize(value.X, tolerance.X),
				Y = Randomize(value.Y, tolerance.Y)
			};
		}

		/// <summary>
		/// Returns a value in the range value ± tolerance/2. Example: value 10 with tolerance 4
		/// gives 8 up to 12, and a tolerance of 0 returns value itself.
		/// </summary>
		protected double Randomize(double value, double tolerance)
		{
			double start = value - tolerance * .5;
			double width = value + tolerance * .5 - start;
			return start + width * _random.NextDouble();
		}
	}
}
