/*
 * Runs a reusable pool of particles for an effect. Initialize fills ActiveParticles with
 * MaxParticleCount freshly randomized particles. Update lets each Modifier adjust the emitter and
 * every live particle for one frame, then moves expired particles from the front of the active
 * queue into ExpiredParticles. WakeUpParticles moves expired particles back into the active queue
 * with new random values. Size, Velocity and LifeSpan each pair with a tolerance that Randomize
 * spreads evenly around the base value.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Effects.Particles
{
    public abstract class Emitter
    {
        public int MaxParticleCount { get; set; }
        public Queue<Particle> ActiveParticles { get; internal set; }
        public Queue<Particle> ExpiredParticles { get; internal set; }
        
        public List<Modifier> Modifiers;

        public Size Size { get; set; }
        public Size SizeTolerance { get; set; }

        public Vector Velocity { get; set; }
        public Vector VelocityTolerance { get; set; }

        public Point Position { get; set; }
        public SolidColorBrush ColorBrush { get; set; }

        public double LifeSpan { get; set; }
        public double LifeSpanTolerance { get; set; }

        /// <summary>
        /// Yields active particles first, then expired ones, lazily from the live queues; a Queue
        /// enumerator throws if its queue is modified before enumeration ends.
        /// </summary>
        public IEnumerable<Particle> AllParticles
        {
            get
            {
                foreach (var item in ActiveParticles)
                {
                    yield return item;
                }
                foreach (var item in ExpiredParticles)
                {
                    yield return item;
                }
            }
        }

        private readonly Random _random = new Random();

        /// <summary>
        /// With these defaults Initialize creates no particles until MaxParticleCount is set above
        /// 0.
        /// </summary>
        protected Emitter()
        {
            _random = new Random();
            Modifiers = new List<Modifier>();

            Size = new Size(5, 5);
            SizeTolerance = new Size(0, 0);

            LifeSpan = 0;
            LifeSpanTolerance = 0;

            Velocity = new Vector();
            VelocityTolerance = new Vector();

            Position = new Point();
            ColorBrush = Brushes.Black;

            MaxParticleCount = 0;

            ActiveParticles = new Queue<Particle>();
            ExpiredParticles = new Queue<Particle>();
        }

        protected Particle ProduceParticle()
        {
            var p = new Particle();
            ActivateParticle(p);
            return p;
        }

        /// <summary>
        /// Each particle gets its own random life span, size and velocity but the same brush
        /// instance as the emitter. The life span is truncated to int, so 10 with tolerance 1
        /// yields 9 or 10.
        /// </summary>
        protected virtual void ActivateParticle(Particle particle)
        {            
            particle.LifeSpan = (int)Randomize(LifeSpan, LifeSpanTolerance);
            particle.Size = Randomize(Size, SizeTolerance);
            particle.Velocity = Randomize(Velocity, VelocityTolerance);
            particle.ColorBrush = ColorBrush;
        }
        
        /// <summary>
        /// Replaces both queues rather than clearing them, so particles from an earlier run are
        /// dropped; a negative MaxParticleCount makes the Queue capacity constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal void Initialize()
        {
            //清空队列
            ActiveParticles = new Queue<Particle>(MaxParticleCount);
            ExpiredParticles = new Queue<Particle>(MaxParticleCount);
            //生成粒子
            for (int i = 0; i < MaxParticleCount; i++)
            {
                ActiveParticles.Enqueue(ProduceParticle());
            }
        }

        /// <summary>
        /// Emitter modifiers run before any particle is updated; particle modifiers are skipped for
        /// a particle that expired during its own Update.
        /// </summary>
        internal void Update(double time)
        {
            foreach (var m in Modifiers)
                m.UpdateEmitter(this, time);
            foreach (var p in ActiveParticles)
            {
                p.Update();
                if (!p.Expired)
                    foreach (var modifier in Modifiers)
                        modifier.UpdateParticle(p, time);
            }
            //把所有失去生命值的粒子移动到 ExpiredParticles 队列中
            while (ActiveParticles.Count > 0)
            {
                // Only a run of expired particles at the head is moved; an expired particle behind
                // a live one stays active until everything ahead of it has expired too.
                if (!ActiveParticles.Peek().Expired) break;
                ExpiredParticles.Enqueue(ActiveParticles.Dequeue());
            }
        }

        /// <summary>
        /// Revives at most dischargeCount particles, limited by how many are expired: with 3
        /// expired and dischargeCount 5, three are revived, each with a fresh creation tick and new
        /// random values, at the back of the active queue.
        /// </summary>
        internal void WakeUpParticles(int dischargeCount)
        {
            int count = Math.Min(ExpiredParticles.Count, dischargeCount);
            for (int i = 0; i < count; i++)
            {
                var p = ExpiredParticles.Peek();
                //恢复生命
                p.Expired = false;
                p.CreationTime = Environment.TickCount;
                ActivateParticle(p);
                //移动队列
                ActiveParticles.Enqueue(ExpiredParticles.Dequeue());
            }
        }

        /// <summary>
        /// Picks a color at a random point between the two endpoints by linear interpolation of the
        /// channels.
        /// </summary>
        protected Color Randomize(Color startColor, Color endColor)
        {
            var color = startColor + (endColor - startColor) * (float)_random.NextDouble();
            return color;
        }

        protected Size Randomize(Size value, Size tolerance)
        {
            var size = new Size
            {
                Width = Randomize(value.Width, tolerance.Width),
                Height = Randomize(value.Height, tolerance.Height)
            };
            return size;
        }

        protected Vector Randomize(Vector value, Vector tolerance)
        {
            var vector = new Vector
            {
                X = Randomize(value.X, tolerance.X),
                Y = Randomize(value.Y, tolerance.Y)
            };
            return vector;
        }

        /// <summary>
        /// Spreads half the tolerance to each side: value 10 with tolerance 4 gives min 8 and range
        /// 4, so results fall in [8, 12); tolerance 0 returns the value.
        /// </summary>
        protected double Randomize(double value, double tolerance)
        {
            double min = value - tolerance * .5;
            double range = value + tolerance * .5 - min;
            return min + range * _random.NextDouble();
        }
    }
}
