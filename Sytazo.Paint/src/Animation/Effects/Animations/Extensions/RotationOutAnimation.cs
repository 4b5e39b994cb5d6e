/*
 * Rotates the element one full turn, from 0 to 360 degrees, around the centre of its bounds, with
 * the speed rising for the whole run. The centre is worked out each time the storyboard is
 * initialised, before the base rotation setup runs.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations.Extensions
{
    /// <summary>
    /// Spins the element a full turn around its centre, speeding up as it leaves.
    /// </summary>
    public class RotationOutAnimation : RotationAnimation
    {
        #region Constructors

        internal RotationOutAnimation()
        {
            Initialize();
        }

        public RotationOutAnimation(UIElement owner) : base(owner)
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

            // The bounds centre is converted by TransformPointBoardToOwner and assigned before the
            // base call runs.
            RotationCenter = TransformPointBoardToOwner(Geometry2D.Center(element.Bounds));
            base.InitializeStoryboard();
        }

        #endregion

        #region Utility

        private void Initialize()
        {
            StartAngle = 0;
            EndAngle = 360;
            // A ratio of 1 spends the whole duration accelerating, with no constant-speed or
            // slowing part.
            AccelerationRatio = 1;
        }

        #endregion
    }
}
