/*
 * A Canvas that runs the particle engine supplied by a subclass and draws every active particle as
 * an ellipse. StartParticleEngine creates the engine and starts a 40 ms dispatcher timer. Each
 * tick passes the engine the fraction of a second elapsed since the start, from 0 toward 1.
 * Unloaded stops the timer, and Loaded restarts it only when an engine already exists.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public abstract class ParticleContainer : System.Windows.Controls.Canvas
    {
        /// <summary>
        /// TickCount recorded when the current run began; each tick measures from it.
        /// </summary>
        private int time;
        private readonly DispatcherTimer timer;

        private int totalTimeSpan = 0;

        private ParticleEngine engine;

        public int TotalTimeSpan
        {
            get => totalTimeSpan;
            set => totalTimeSpan = value;
        }

        protected abstract ParticleEngine CreateParticleEngine();

        protected ParticleContainer()
        {
            timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(40)
            };
            timer.Tick += Timer_Tick;
            Unloaded += (s, e) => timer.Stop();
            // The guard keeps Timer_Tick from running with a null engine before
            // StartParticleEngine has been called.
            Loaded += (s, e) => { if (engine != null) timer.Start(); };
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            var currentTime = System.Environment.TickCount;
            // Milliseconds are converted to seconds. For example, 600 ms after the start gives t =
            // 0.6.
            var span = (currentTime - time) / 1000d;
            var t = Math.Min(1d, span);
            // Once a full second has passed, the engine is rebuilt, so each run is one second
            // long.
            if (t >= 1)
            {
                // The timer is stopped before StartParticleEngine, which builds a fresh engine,
                // resets the start time and starts the timer again.
                timer.Stop();
                time = currentTime;
                StartParticleEngine();
            }
            else
            {
                engine.Update(t);
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (engine == null)
            {
                return;
            }

            foreach (var emitter in engine.Emitters)
            {
                foreach (var particle in emitter.ActiveParticles)
                {
                    // DrawEllipse takes radii, so the ellipse drawn is twice the particle's Size
                    // in each direction. No outline pen is used.
                    drawingContext.DrawEllipse(particle.ColorBrush, null,
                        new Point(particle.Position.X, particle.Position.Y),
                        particle.Size.Width, particle.Size.Height);
                }
            }
        }

        public void StartParticleEngine()
        {
            engine = this.CreateParticleEngine();
            time = System.Environment.TickCount;
            timer.Start();
        }
    }
}
