/*
 * Turns a compiled pixel shader from this assembly's resources into a TransitionEffect.
 */
using System.Windows.Media.Effects;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    public class MostBrightTransitionEffect : TransitionEffect
    {
        #region Constructors

        public MostBrightTransitionEffect()
        {
            // The path passed here is resolved under Framework_ by Global.MakePackUri, and the
            // resulting shader is assigned to the inherited PixelShader.
            var shader = new PixelShader {UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/MostBrightTransitionEffect.ps")};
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
            // The class holds no settings of its own, so a new default instance serves as the
            // copy.
            return new MostBrightTransitionEffect();
        }

        #endregion
    }
}
