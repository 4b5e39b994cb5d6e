/*
 * Spins an element one full turn, from 0 to 360 degrees, about the centre of its bounds,
 * decelerating over the whole turn to a stop. It sets RotationCenter and then hands over to the
 * base RotationAnimation's InitializeStoryboard.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    public class RotationInAnimation : RotationAnimation
    {
        #region Constructors

        internal RotationInAnimation()
        {
            Initialize();
        }

        public RotationInAnimation(Element owner) : base(owner)
        {
            Initialize();
        }

        #endregion

        #region Override Members

        protected override void InitializeStoryboard()
        {
            if (!(Owner is Element element))
            {
                throw new ArgumentException("Owner isn't element!");
            }

            // The centre is passed through TransformPointBoardToOwner before the base uses it, so
            // it must be set before the base call.
            RotationCenter = TransformPointBoardToOwner(Geometry2D.Center(element.Bounds));

            base.InitializeStoryboard();
        }

        #endregion

        #region Utility

        private void Initialize()
        {
            StartAngle = 0;
            EndAngle = 360;
            DecelerationRatio = 1;
        }

        #endregion
    }
}
