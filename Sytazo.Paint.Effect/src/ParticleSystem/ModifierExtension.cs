/*
 * A set of Modifier subclasses, each changing one aspect of an emitter or a particle when
 * Emitter.Update calls it. Emitter hooks move the emitter or wake particles. Particle hooks only
 * run for particles that have not expired, and most of them read particle.Age, a 0–1 fraction of
 * lifetime, or the time value passed to Update.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Effect.ParticleSystem
{
	public class ColorModifier : Modifier
	{
		private readonly SolidColorBrush _startBrush;
		private readonly SolidColorBrush _finalBrush;

		public ColorModifier(SolidColorBrush startBrush, SolidColorBrush finaBrush)
		{
			_startBrush = startBrush;
			_finalBrush = finaBrush;
		}

		public override void UpdateParticle(Particle particle, double time)
		{
			// Blends from start to final by Age. For example, Age 0.5 gives the midpoint of each
			// channel. A new brush is made so shared brushes are left unchanged.
			var color = _startBrush.Color + (_finalBrush.Color - _startBrush.Color)*(float) particle.Age;
			particle.ColorBrush = new SolidColorBrush(color);
		}
	}

	public class EmitterWakeUpModifier : Modifier
	{
		private readonly int _dischargeCount;

		public EmitterWakeUpModifier(int dischargeCount)
		{
			_dischargeCount = dischargeCount;
		}

		public override void UpdateEmitter(Emitter emitter, double time)
		{
			// The count is scaled by time and truncated. For example, 20 with time 0.5 wakes 10,
			// and time 0 wakes none.
			emitter.WakeUpParticles((int) (_dischargeCount*time));
		}
	}

	public class ForceModifier : Modifier
	{
		private readonly Vector _force;

		public ForceModifier(Vector force)
		{
			_force = force;
		}

		public override void UpdateParticle(Particle particle, double time)
		{
			// The force is added once per Update, without scaling by time.
			particle.Velocity += _force;
		}
	}

	public class LineModifier : Modifier
	{
		private readonly int _length;

		public LineModifier(int length)
		{
			_length = length;
		}

		public override void UpdateEmitter(Emitter emitter, double time)
		{
			Point position = emitter.Position;
			// Only X changes, to time × _length. Y keeps its current value.
			position.X = time*_length;
			emitter.Position = position;
		}
	}

	public class OpacityModifier : Modifier
	{
		public override void UpdateParticle(Particle particle, double time)
		{
			// Fades in and out over the lifetime: 0 at birth, 1 at half life, and back toward 0
			// near expiry.
			particle.Opacity = Math.Sin(Math.PI*particle.Age);
		}
	}

	public class RadialModifier : Modifier
	{
		private Point _origin;
		private readonly double _radius;

		public RadialModifier(Point origin, double radius)
		{
			_origin = origin;
			_radius = radius;
		}

		public override void UpdateEmitter(Emitter emitter, double time)
		{
			// Traces a spiral: one full turn for each unit of time, with the distance from _origin
			// growing in proportion to time.
			emitter.Position = new Point
			{
				X = _origin.X + Math.Cos(Math.PI*2*time)*_radius*time,
				Y = _origin.Y + Math.Sin(Math.PI*2*time)*_radius*time
			};
		}
	}

	public class ScaleModifier : Modifier
	{
		public override void UpdateParticle(Particle particle, double time)
		{
			// Multiplies the current size, so the effect compounds over Updates. For example, time
			// 0.5 halves the size on each call.
			particle.Size = new Size
			{
				Width = particle.Size.Width*time,
				Height = particle.Size.Height*time
			};
		}
	}

	public class SineForceModifier : Modifier
	{
		private readonly double _width;

		public SineForceModifier(double width)
		{
			_width = width;
		}

		public override void UpdateParticle(Particle particle, double time)
		{
			// Adds a horizontal push that swings with Age. _width sets how many cycles happen over
			// a lifetime.
			particle.Velocity += new Vector(Math.Cos(Math.PI*2*particle.Age*_width), 0);
		}
	}

	public class TrackMouseModifier : Modifier
	{
		private readonly IInputElement _hostVisual;

		public TrackMouseModifier(IInputElement hostVisual)
		{
			_hostVisual = hostVisual;
		}

		public override void UpdateEmitter(Emitter emitter, double time)
		{
			// Reads the mouse position relative to the host element on every Update, so the
			// emitter follows the pointer.
			Point mousePos = Mouse.GetPosition(_hostVisual);
			emitter.Position = new Point(mousePos.X, mousePos.Y);
		}
	}
}
