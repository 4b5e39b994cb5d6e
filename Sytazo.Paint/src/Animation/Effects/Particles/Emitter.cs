/*
 * Manages a fixed pool of particles split between two FIFO queues, an active one and an expired
 * one. Initialize fills the active queue with MaxParticleCount new particles, each randomized
 * around the base Size, Velocity and LifeSpan within their tolerances. Each Update call first lets
 * every modifier adjust the emitter, then advances each active particle and runs the modifiers on
 * those still alive, and finally moves expired particles from the front of the active queue to the
 * expired queue. WakeUpParticles moves expired particles back with freshly randomized values, so
 * particles are reused rather than rebuilt. Subclasses can override ActivateParticle to set more
 * per-particle values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Animation.Effects.Particles
{
    public abstract class Emitter
    {
        /// <summary>
        /// One generator per emitter, shared by every Randomize overload, so successive particles
        /// get different values.
        /// </summary>
        private readonly Random random = new Random();
        /// <summary>
        /// Read only by Initialize, as both the queue capacity and the number of particles created;
        /// the default of 0 makes Initialize create none.
        /// </summary>
        private int maxParticleCount;
        /// <summary>
        /// Together with expiredParticles this holds every particle; Update and WakeUpParticles
        /// only move particles between the two queues and never create new ones.
        /// </summary>
        private Queue<Particle> activeParticles;
        private Queue<Particle> expiredParticles;
        private Size size;
        private Size sizeTolerance;
        private Vector velocity;

        private Vector velocityTolerance;
        private Point position;
        private SolidColorBrush colorBrush;
        /// <summary>
        /// Stored as a double but truncated to an int when copied to a particle.
        /// </summary>
        private double lifeSpan;
        private double lifeSpanTolerance;
        private readonly List<Modifier> modifiers;
        public int MaxParticleCount
        {
            get => maxParticleCount;
            set => maxParticleCount = value;
        }

        /// <summary>
        /// 活动的微粒
        /// </summary>
        public Queue<Particle> ActiveParticles
        {
            get => activeParticles;
            internal set => activeParticles = value;
        }

        /// <summary>
        /// 过期的微粒
        /// </summary>
        public Queue<Particle> ExpiredParticles
        {
            get => expiredParticles;
            internal set => expiredParticles = value;
        }

        /// <summary>
        /// 微粒的尺寸
        /// </summary>
        public Size Size
        {
            get => size;
            set => size = value;
        }

        /// <summary>
        /// 微粒尺寸的大小范围
        /// </summary>
        public Size SizeTolerance
        {
            get => sizeTolerance;
            set => sizeTolerance = value;
        }

        /// <summary>
        /// 微粒速度
        /// </summary>
        public Vector Velocity
        {
            get => velocity;
            set => velocity = value;
        }

        /// <summary>
        /// 微粒速度的大小范围
        /// </summary>
        public Vector VelocityTolerance
        {
            get => velocityTolerance;
            set => velocityTolerance = value;
        }

        /// <summary>
        /// 微粒的位置（与发射器的相对位置的点，非最终位置）
        /// </summary>
        public Point Position
        {
            get => position;
            set => position = value;
        }

        /// <summary>
        /// 颜色笔刷
        /// </summary>
        public SolidColorBrush ColorBrush
        {
            get => colorBrush;
            set => colorBrush = value;
        }

        /// <summary>
        /// 微粒寿命
        /// </summary>
        public double LifeSpan
        {
            get => lifeSpan;
            set => lifeSpan = value;
        }

        /// <summary>
        /// 微粒的寿命大小范围
        /// </summary>
        public double LifeSpanTolerance
        {
            get => lifeSpanTolerance;
            set => lifeSpanTolerance = value;
        }

        /// <summary>
        /// 发射器修改器
        /// </summary>
        public List<Modifier> Modifiers => modifiers;

        /// <summary>
        /// 所有微粒
        /// </summary>
        public IEnumerable<Particle> AllParticles
        {
            get
            {
                // Yields active particles first, then expired ones; the enumeration is lazy, so
                // changing either queue while it runs makes the queue enumerator throw.
                foreach (Particle particle in ActiveParticles)
                {
                    yield return particle;
                }

                foreach (Particle particle in ExpiredParticles)
                {
                    yield return particle;
                }
            }
        }

        protected Emitter()
        {
            modifiers = new List<Modifier>();
            Size = new Size(5, 5);
            SizeTolerance = new Size(0, 0);
            LifeSpan = 0;
            LifeSpanTolerance = 0;
            Velocity = new Vector(0, 0);
            VelocityTolerance = new Vector(0, 0);
            Position = new Point(0, 0);
            ColorBrush = Brushes.Black;
            MaxParticleCount = 0;
            // Empty queues let AllParticles, Update and WakeUpParticles run safely before
            // Initialize is called.
            ActiveParticles = new Queue<Particle>();
            ExpiredParticles = new Queue<Particle>();
        }

        /// <summary>
        /// 产生微粒对象
        /// </summary>
        /// <returns></returns>
        protected Particle ProduceParticle()
        {
            Particle particle = new Particle();
            ActivateParticle(particle);
            return particle;
        }

        /// <summary>
        /// 发射微粒
        /// </summary>
        /// <param name="particle">微粒</param>
        protected virtual void ActivateParticle(Particle particle)
        {
            // Truncates toward zero; for example, LifeSpan 1000 with tolerance 100 gives a value
            // in [950, 1050) cut to a whole number.
            particle.LifeSpan = (int)Randomize(LifeSpan, LifeSpanTolerance);
            particle.Size = Randomize(Size, SizeTolerance);
            particle.Velocity = Randomize(Velocity, VelocityTolerance);
            // Every particle gets the same brush reference, with no per-particle colour variation.
            particle.ColorBrush = ColorBrush;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        internal void Initialize()
        {
            // Replaces both queues, so any existing particles are dropped and the whole new pool
            // starts out active.
            ActiveParticles = new Queue<Particle>(MaxParticleCount);
            ExpiredParticles = new Queue<Particle>(MaxParticleCount);
            for (int i = 0; i < MaxParticleCount; ++i)
            {
                ActiveParticles.Enqueue(ProduceParticle());
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="time">时间</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal void Update(double time)
        {
            // Emitter-level changes run before any particle moves, so this frame's particle
            // updates see them.
            foreach (Modifier modifier in Modifiers)
            {
                modifier.UpdateEmitter(this, time);
            }

            foreach (Particle particle in ActiveParticles)
            {
                particle.Update();
                // A particle that expires during its own Update skips the modifiers, but it stays
                // in the active queue until the loop below moves it.
                if (particle.Expired)
                {
                    continue;
                }

                //重新计算位置
                foreach (Modifier modifier in Modifiers)
                {
                    modifier.UpdateParticle(particle, time);
                }
            }

            // Moves particles only while the front one is expired; an expired particle behind a
            // live one waits until every particle ahead of it has expired.
            while (ActiveParticles.Count > 0)
            {
                if (!ActiveParticles.Peek().Expired)
                {
                    break;
                }

                ExpiredParticles.Enqueue(ActiveParticles.Dequeue());
            }
        }

        /// <summary>
        /// 唤醒微粒
        /// </summary>
        /// <param name="dischargeCount">排泄数量</param>
        internal void WakeUpParticles(int dischargeCount)
        {
            // Caps the count at the number of expired particles available; a zero or negative
            // dischargeCount moves none.
            int count = Math.Min(ExpiredParticles.Count, dischargeCount);
            for (int i = 0; i < count; ++i)
            {
                // Peek and the later Dequeue return the same particle, so the one reset here is
                // the one moved to the back of the active queue.
                Particle particle = ExpiredParticles.Peek();
                particle.Expired = false;
                // Environment.TickCount is the number of milliseconds since the system started.
                particle.CreationTime = Environment.TickCount;
                ActivateParticle(particle);
                ActiveParticles.Enqueue(ExpiredParticles.Dequeue());
            }
        }

        /// <summary>
        /// 随机颜色
        /// </summary>
        /// <param name="startColor">开始的颜色</param>
        /// <param name="endColor">结束的颜色</param>
        /// <returns></returns>
        protected Color Randomize(Color startColor, Color endColor)
        {
            // Linear interpolation with t in [0, 1); for example, t = 0.5 gives the midpoint of
            // the two colours.
            return startColor + (endColor - startColor) * (float)random.NextDouble();
        }

        /// <summary>
        /// 随机尺寸
        /// </summary>
        /// <param name="value"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        protected Size Randomize(Size value, Size tolerance)
        {
            // Each dimension is randomized independently; Size rejects negative values, so a
            // tolerance more than twice the base can throw, as with width 5 and tolerance 12,
            // which can reach −1.
            Size size = new Size()
            {
                Width = Randomize(value.Width, tolerance.Width),
                Height = Randomize(value.Height, tolerance.Height)
            };
            return size;
        }

        /// <summary>
        /// 随机位移（与矩阵不同，不会旋转，仅仅平移）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        protected Vector Randomize(Vector value, Vector tolerance)
        {
            // Components vary independently; unlike the Size overload, negative results are
            // allowed.
            Vector size = new Vector()
            {
                X = Randomize(value.X, tolerance.X),
                Y = Randomize(value.Y, tolerance.Y)
            };
            return size;
        }

        /// <summary>
        /// 随机范围
        /// </summary>
        /// <param name="value">基准值</param>
        /// <param name="tolerance">偏差范围</param>
        /// <returns></returns>
        protected double Randomize(double value, double tolerance)
        {
            // The result lies in [value − tolerance/2, value + tolerance/2); for example, value 5
            // with tolerance 2 gives from = 4, length = 2, and a result in [4, 6). A zero
            // tolerance returns the value itself.
            double from = value - tolerance * 0.5;
            double length = value + tolerance * 0.5 - from;
            return from + length * random.NextDouble();
        }
    }
}
