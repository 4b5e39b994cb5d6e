using System;
using System.Windows;
using System.Windows.Media.Effects;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    public class SwirlTransitionEffect : TransitionEffect
    {
        #region Dependency Property Definition

        public static readonly DependencyProperty TwistAmountProperty =
            DependencyProperty.Register(
                "TwistAmount", typeof(double), typeof(SwirlTransitionEffect),
                new UIPropertyMetadata(Math.PI, PixelShaderConstantCallback(1)));

        #endregion

        #region Constructors

        public SwirlTransitionEffect(double twist) : this()
        {
            TwistAmount = twist;
        }

        public SwirlTransitionEffect()
        {
            //Snapshot the initial state.
            UpdateShaderValue(TwistAmountProperty);

            var shader = new PixelShader{ UriSource = Global.MakePackUri("Effects/Shaders/Resources/ShaderSource/SwirlTransitionEffect.ps") };
            PixelShader = shader;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The TwistAmount Dependency Property.
        /// </summary>
        [DesignerSerializationOptions(DesignerSerializationOption.SerializeAsAttribute)]
        public double TwistAmount
        {
            get
            {

                return (double)GetValue(TwistAmountProperty);

            }
            set
            {

                SetValue(TwistAmountProperty, value);

            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Provides a CPU object to OpenNewTransitionEffect so we can access TransitionEffect features
        /// And copy them into a newly opened TransitionEffect.
        /// </summary>
        /// <returns>Returns a typed copy of this TransitionEffect.</returns>
        protected override TransitionEffect DeepCopy()
        {
            return new SwirlTransitionEffect
                       {
                           TwistAmount = TwistAmount,
                       };
        }

        #endregion
    }
}
