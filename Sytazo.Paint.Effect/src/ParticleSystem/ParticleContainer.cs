/*
 * A Canvas that draws particles from an engine supplied by the subclass. StartParticleEngine
 * builds a new engine and starts a 40 ms timer. Each tick passes the elapsed time, capped at 1, to
 * the engine and requests a redraw. Once the cap is reached, the engine is rebuilt and the cycle
 * repeats. Nothing is drawn until StartParticleEngine has been called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint.Effect.ParticleSystem
{
	public abstract class ParticleContainer : Canvas
	{
		private int _startTicks;

		protected ParticleContainer()
		{
			_timer = new DispatcherTimer();
			// 40 ms gives about 25 updates per second.
			_timer.Interval = TimeSpan.FromMilliseconds(40);
			_timer.Tick += Timer_Tick;
		}

		private readonly DispatcherTimer _timer;
		private ParticleEngine _particleEngine;

		public int TotalTimeSpan { get; set; }

		private void Timer_Tick(object sender, EventArgs e)
		{
			var currentTime = Environment.TickCount;
			var elapsed = (currentTime - _startTicks)/1000.0;
			var ratio = elapsed/TotalTimeSpan/1000;
			// The value passed on is the elapsed time in seconds, capped at 1. For example, 600 ms
			// gives 0.6.
			ratio = Math.Min(1.0, elapsed);

			// After one second the timer stops and StartParticleEngine creates a new engine and
			// restarts the timer.
			if (ratio >= 1)
			{
				_timer.Stop();
				_startTicks = currentTime;
				StartParticleEngine();
			}
			else
			{
				_particleEngine.Update(ratio);
				InvalidateVisual();
			}
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			// The engine is null until the first StartParticleEngine call.
			if (_particleEngine == null)
				return;

			foreach (Emitter emitter in _particleEngine.Emitters)
				foreach (Particle particle in emitter.ActiveParticles)
					drawingContext.DrawEllipse(particle.ColorBrush, null,
					                           new Point(particle.Position.X, particle.Position.Y),
					                           particle.Size.Width, particle.Size.Height);
		}

		protected abstract ParticleEngine CreateParticleEngine();

		public void StartParticleEngine()
		{
			// A new engine on each start means particles never carry over between cycles.
			_particleEngine = CreateParticleEngine();
			_startTicks = Environment.TickCount;
			_timer.Start();
		}
	}
}
