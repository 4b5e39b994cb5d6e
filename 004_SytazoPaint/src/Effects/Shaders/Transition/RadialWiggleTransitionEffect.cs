/*
 * Turns a compiled pixel shader from this assembly's resources into a transition effect based on
 * CloudyTransitionEffect.
 */
using System.Windows.Media.Effects;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    public class RadialWiggleTransitionEffect : CloudyTransitionEffect
    {
        #region Constructors

        public RadialWiggleTransitionEffect()
        {
            // The path passed here is resolved under Framework_ by Global.MakePackUri, and the
            // resulting shader replaces the inherited PixelShader.
            var shader = new PixelShader { UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/RadialWiggleTransitionEffect.ps") };
            PixelShader = shader;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Provides the TransitionEffect used when a copy is requested.
        /// </summary>
        /// <returns>Returns a new TransitionEffect.</returns>
        protected override TransitionEffect DeepCopy()
        {
            // The copy is a new instance with default values. Nothing from the base class is
            // copied over.
            return new RadialWiggleTransitionEffect();
        }

        #endregion
    }
}
