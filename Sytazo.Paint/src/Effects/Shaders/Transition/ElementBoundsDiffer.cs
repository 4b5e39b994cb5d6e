/*
 * Animates ElementB from ElementA's size, rotation and position back to its own. StartTransform
 * installs a scale-rotate-translate TransformGroup on ElementB's RenderTransform so it starts out
 * looking like ElementA. It then builds a storyboard that animates only the parts that differ back
 * to B's own values. When the storyboard completes, or when StopTransform is called, RestoreState
 * puts B's previous RenderTransform back. Completion raises the base class's Completed event.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// Determines how an Element changes between two states by comparing 
    /// the final state of an element agains to another (ElementA with ElementB).
    /// </summary>
    internal class ElementBoundsDiffer : ElementPropertyDiffer
    {
        /// <summary>
        /// True from the start of a storyboard until RestoreState runs. It keeps the restore from
        /// happening twice and stops StopTransform from touching an idle element.
        /// </summary>
        private bool _inTransform;
        private Transform _oldRenderTransform;
        /// <summary>
        /// The running storyboard. It is replaced on each start and set to null on stop.
        /// </summary>
        private Storyboard _boost;

        public ElementBoundsDiffer(Element elementA, Element elementB) : base(elementA, elementB)
        {
        }

        public override void StartTransform(int delay, int duration)
        {
            // Any running transition is stopped and B's transform restored first, so the saved
            // transform is B's own and not the group left from the last run.
            StopTransform();

            // When bounds and rotation already match, completion is reported at once and nothing
            // is installed, so listeners may hear Completed before StartTransform returns.
            if (IsEqual())
            {
                OnCompleted();
                return;
            }

            // BeginTime holds the animations back by delay milliseconds. Duration matches every
            // child animation, so the storyboard ends when they do.
            _boost = new Storyboard
            {
                BeginTime = TimeSpan.FromMilliseconds(delay),
                Duration = TimeSpan.FromMilliseconds(duration),
            };

            _oldRenderTransform = this.ElementB.RenderTransform;

            // transform
            double xOffsetA, yOffsetA;

            // offset A的可视区域左上顶点
            xOffsetA = ElementA.Location.X +
                    (ElementA.Bounds.Width - ElementB.Bounds.Width) / 2;
            // The offsets centre B's box on A's box. Example: A at (10,20) sized 100×50 and B
            // sized 200×100 give (10-50, 20-25) = (-40,-5).
            yOffsetA = ElementA.Location.Y +
                (ElementA.Bounds.Height - ElementB.Bounds.Height) / 2;

            // The order of adding matters: the property paths below reach scale, rotate and
            // translate by indices 0, 1 and 2. Example: for the sizes above, the scale is 0.5 by
            // 0.5 about B's centre (100,50).
            var list = new TransformCollection() { };

            // scale elementB to elementA
            list.Add(new ScaleTransform()
            {
                ScaleX = ElementA.Bounds.Width / ElementB.Bounds.Width,
                ScaleY = ElementA.Bounds.Height / ElementB.Bounds.Height,
                CenterX = ElementB.Bounds.Width / 2d,
                CenterY = ElementB.Bounds.Height / 2d
            });

            list.Add(new RotateTransform()
            {
                Angle = this.ElementA.Rotation - this.ElementB.Rotation,
                CenterX = ElementB.Bounds.Width / 2d,
                CenterY = ElementB.Bounds.Height / 2d
            });

            // The translate starts at A's centred offset and is animated to B's own Location
            // below.
            list.Add(new TranslateTransform()
            {
                X = xOffsetA,
                Y = yOffsetA
            });

            ElementB.RenderTransform = new TransformGroup()
            {
                Children = list
            };

            // Scale is animated back to 1 only when the sizes differ beyond the tolerance.
            // Otherwise it stays at the ratio set above, which is then close to 1.
            if (!Nearly.Equals(ElementB.Bounds.Size, ElementA.Bounds.Size, 0.00001))
            {
                // animation describe for scale transform
                DoubleAnimation animationForScaleX = new DoubleAnimation()
                {
                    To = 1,
                    Duration = TimeSpan.FromMilliseconds(duration),
                };

                DoubleAnimation animationForScaleY = new DoubleAnimation()
                {
                    To = 1,
                    Duration = TimeSpan.FromMilliseconds(duration),
                };

                Storyboard.SetTarget(animationForScaleX, ElementB);
                Storyboard.SetTargetProperty(animationForScaleX,
                    new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));

                Storyboard.SetTarget(animationForScaleY, ElementB);
                Storyboard.SetTargetProperty(animationForScaleY,
                    new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));

                _boost.Children.Add(animationForScaleX);
                _boost.Children.Add(animationForScaleY);
            }

            // Rotation is animated back to 0 offset, leaving B at its own angle.
            if (!Nearly.Equals(ElementB.Rotation, ElementA.Rotation, 0.00001))
            {
                // animation describe for rotate transform
                DoubleAnimation animationForRotate = new DoubleAnimation()
                {
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(duration),
                };

                Storyboard.SetTarget(animationForRotate, ElementB);
                Storyboard.SetTargetProperty(animationForRotate,
                    new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));

                _boost.Children.Add(animationForRotate);
            }

            // Position is animated only if B's location is not already at A's centred offset on
            // either axis.
            if (!Nearly.Equals(ElementB.Location.X, xOffsetA, 0.00001) ||
                !Nearly.Equals(ElementB.Location.Y, yOffsetA, 0.00001))
            {
                // animation describe for translate transform
                DoubleAnimation animationForTranslateX = new DoubleAnimation()
                {
                    To = ElementB.Location.X,
                    Duration = TimeSpan.FromMilliseconds(duration),
                };

                DoubleAnimation animationForTranslateY = new DoubleAnimation()
                {
                    To = ElementB.Location.Y,
                    Duration = TimeSpan.FromMilliseconds(duration),
                };

                Storyboard.SetTarget(animationForTranslateX, ElementB);
                Storyboard.SetTargetProperty(animationForTranslateX,
                    new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(TranslateTransform.X)"));

                Storyboard.SetTarget(animationForTranslateY, ElementB);
                Storyboard.SetTargetProperty(animationForTranslateY,
                    new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(TranslateTransform.Y)"));

                _boost.Children.Add(animationForTranslateX);
                _boost.Children.Add(animationForTranslateY);
            }

            // Restoring before OnCompleted means listeners see B with its original
            // RenderTransform. The storyboard still runs for its full duration even if no child
            // animations were added.
            _boost.Completed += (s, e) =>
            {
                RestoreState();
                OnCompleted();
            };

            _inTransform = true;
            _boost.Begin();
        }

        /// <summary>
        /// Stopping the storyboard does not raise Completed here. Only the transform is restored.
        /// </summary>
        public override void StopTransform()
        {
            if (!_inTransform) return;
            _boost?.Stop();
            _boost = null;
            RestoreState();
        }

        /// <summary>
        /// Bounds must be exactly equal, while rotation uses a tolerance. So tiny bounds
        /// differences still start a storyboard.
        /// </summary>
        public override bool IsEqual()
        {
            return ElementA.Bounds == ElementB.Bounds
                && Nearly.Equals(ElementA.Rotation, ElementB.Rotation, 0.00001);
        }

        private void RestoreState()
        {
            if (!_inTransform) return;
            // Clearing any animation on the RenderTransform property before assigning makes the
            // restored transform take effect instead of an animated value.
            ElementB.BeginAnimation(UIElement.RenderTransformProperty, null);
            ElementB.RenderTransform = _oldRenderTransform;
            _inTransform = false;
        }
    }
}
