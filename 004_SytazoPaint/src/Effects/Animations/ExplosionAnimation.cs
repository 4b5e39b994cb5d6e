/*
 * Draws an explosion as a ring of particles around the middle of the owner.
 * InitializeParticleEngine sets up the engine with a single circle emitter whose particles fade in
 * opacity and shift between orange and red. OnRendering steps the engine once per frame and paints
 * each active particle as an ellipse. The single _brush field serves two roles: it is the
 * emitter's starting colour, and it is a scratch brush that is recoloured for every particle
 * drawn.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Effects.Particles;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// Анимация взрыва
    /// </summary>
    public class ExplosionAnimation : ParticleAnimation
    {
        #region Constructors

        internal ExplosionAnimation() {}

        public ExplosionAnimation(FrameworkElement owner) : base(owner) { }

        #endregion

        #region Inner Fields

        /// <summary>
        /// Кисть.
        /// </summary>
        private readonly SolidColorBrush _brush = new SolidColorBrush(Colors.Red);

        #endregion

        #region Overrides

        /// <summary>
        /// Как можно перерисовать фигуры.
        /// </summary>
        protected override void OnRendering(DrawingContext drawingContext, Size size)
        {
            // The engine is stepped before the particle lists are read, so each frame draws the
            // state produced by this step.
            ParticleEngine.Update(0);

            // Particle positions are relative to this centre. For example, a 200x100 area gives a
            // centre of (100,50), and a particle at (-10,5) is drawn at (90,55).
            var particlesCenter = new Point(size.Width / 2, size.Height / 2);

            foreach (var emitter in ParticleEngine.Emitters)
            {
                foreach (var particle in emitter.ActiveParticles)
                {
                    // The same brush is recoloured for every particle, so DrawEllipse gets a
                    // frozen copy of its current value. If the live brush were passed, later
                    // recolouring would change ellipses that were already recorded.
                    _brush.Color = particle.ColorBrush.Color;
                    _brush.Opacity = particle.Opacity;

                    // Point is a struct, so Offset moves only this local copy and leaves the
                    // particle's own position unchanged.
                    var particlePosition = particle.Position;
                    particlePosition.Offset(particlesCenter.X, particlesCenter.Y);

                    drawingContext.DrawEllipse(
                        _brush.CloneCurrentValue(), null,
                        particlePosition,
                        particle.Size.Width, particle.Size.Height);
                }
            }
        }

        protected override void InitializeParticleEngine()
        {
            // The emitter is a ring of radius 50 capped at 500 particles. Its lifespan and
            // lifespan tolerance are both tied to Duration, so particle life scales with the
            // length of the animation.
            var emitter = new CircleEmitter(50.0, CircleType.Ring)
                              {
                                  MaxParticleCount = 500,
                                  LifeSpan = Duration.TotalMilliseconds,
                                  LifeSpanTolerance = Duration.TotalMilliseconds,
                                  Velocity = new Vector(-2, -2),
                                  VelocityTolerance = new Vector(10, -10),
                                  Size = new Size(3, 3),
                                  ColorBrush = _brush,
                              };

            emitter.Modifiers.Add(new OpacityModifier());
            emitter.Modifiers.Add(new ColorModifier(new SolidColorBrush(Colors.Orange),
                                                    new SolidColorBrush(Colors.Red)));

            // Clearing first means repeated initialisation always leaves exactly one emitter.
            // Initialize runs only after that emitter is in place.
            ParticleEngine.Emitters.Clear();
            ParticleEngine.Emitters.Add(emitter);
            ParticleEngine.Initialize();
        }
        #endregion
    }
}
