/*
 * Abstract base for transition effects that take a random seed. RandomSeed is a dependency
 * property whose value is pushed to the pixel shader whenever it changes.
 */
using System.Windows;
using System.Windows.Media.Effects;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    public abstract class RandomizedTransitionEffect : TransitionEffect
    {
        #region Dependency Property Definition
        /// <summary>
        /// PixelShaderConstantCallback(1) sends the value to shader constant register c1. Derived
        /// shaders therefore read the seed from that register, and its default is 0.0.
        /// </summary>
        public static readonly DependencyProperty RandomSeedProperty =
            DependencyProperty.Register(
                "RandomSeed", typeof(double), typeof(RandomizedTransitionEffect),
                new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1)));
        #endregion

        #region Constructors

        /// <summary>
        /// Snapshots the initial state of RandomSeedProperty
        /// </summary>
        internal RandomizedTransitionEffect()
        {
            // The callback fires only when the value changes, so without this call an unchanged
            // default would never reach the shader. Because the constructor is internal, only
            // types in this assembly can derive.
            UpdateShaderValue(RandomSeedProperty);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The RandomSeed Dependency Property.
        /// </summary>
        [DesignerSerializationOptions(DesignerSerializationOption.SerializeAsAttribute)]
        public double RandomSeed
        {
            get
            {

                return (double)GetValue(RandomSeedProperty);

            }
            set
            {

                SetValue(RandomSeedProperty, value);

            }
        }

        #endregion
    }
}
