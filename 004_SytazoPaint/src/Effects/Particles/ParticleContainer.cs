using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint.Effects.Particles
{
    /// <summary>
    /// manage and render particles.
    /// </summary>
    public abstract class ParticleContainer : Canvas
    {
        /// <summary>
        /// start tick count from the last transition.
        /// </summary>
        private int _startTicks;

        /// <summary>
        /// particle update timer.
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// current particle engine for this container.
        /// </summary>
        private ParticleEngine _particleEngine;

        /// <summary>
        /// total time span for a particle emitter to run.
        /// </summary>
        public int TotalTimeSpan { get; set; }

        protected ParticleContainer()
        {
            // initialize timer.
            _timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(40)
            };

            _timer.Tick += Timer_Tick;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            var tickCount = Environment.TickCount;

            var time = (tickCount - _startTicks) / 1000.0;

            var currentTime = Math.Min(1.0, time);

            if (currentTime >= 1.0)
            {
                _timer.Stop();
                _startTicks = tickCount;
                StartParticleEngine();
            }
            else
            {
                _particleEngine.Update(currentTime);
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_particleEngine == null)
            {
                return;
            }
            // render all particles.
            foreach (var emitter in _particleEngine.Emitters)
            {
                foreach (var particle in emitter.ActiveParticles)
                {
                    drawingContext.DrawEllipse(particle.ColorBrush, null,
                        new Point(particle.Position.X, particle.Position.Y), particle.Size.Width,
                        particle.Size.Height);
                }
            }
        }

        /// <summary>
        /// starts up this particle emitter container.
        /// </summary>
        public void StartParticleEngine()
        {
            // create particle engine.
            _particleEngine = CreateParticleEngine();
            _startTicks = Environment.TickCount;
            _timer.Start();
        }

        /// <summary>
        /// when implemented in derived class, creates the particle engine which will control and manage particles.
        /// </summary>
        /// <returns>
        /// the particle engine instance.
        /// </returns>
        protected abstract ParticleEngine CreateParticleEngine();
    }
}
