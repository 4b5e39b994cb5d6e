/*
 * Animates element B out of element A's geometry. B gets a transform group that makes it appear
 * with A's size, rotation and position, and a storyboard then animates the scale to 1, the angle
 * to 0 and the offset to B's Location. When the storyboard completes, RestoreState runs, puts back
 * B's saved RenderTransform and then raises Completed. StopTransform also restores the transform
 * but raises nothing, and the _playing flag keeps both paths from restoring twice.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Mathematics;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    internal class ElementBoundsDiffer : ElementPropertyDiffer
    {
        /// <summary>
        /// True from Begin until RestoreState; while it is false, StopTransform and RestoreState do
        /// nothing.
        /// </summary>
        private bool _playing;
        private Transform _transform;
        private Storyboard _storyboard;

        public ElementBoundsDiffer(Element elementA, Element elementB) : base(elementA, elementB)
        {
        }

        public override void StartTransform(int delay, int duration)
        {
            // Stopping first restores any transform left from an earlier run, so _transform below
            // saves B's own transform and not the group installed last time.
            StopTransform();

            // Equal geometry: no storyboard starts and Completed is never raised for this call.
            if (IsEqual())
            {
                return;
            }

            _storyboard = new Storyboard
            {
                BeginTime = TimeSpan.FromMilliseconds(delay),
                Duration = TimeSpan.FromMilliseconds(duration)
            };

            // This must be read before B's RenderTransform is replaced below, because RestoreState
            // assigns it back.
            _transform = ElementB.RenderTransform;
            _storyboard.Completed += (s, e) =>
            {
                RestoreState();
                OnCompleted();
            };

            ElementB.RenderTransform = new TransformGroup
            {
                Children = new TransformCollection
                {
                    /*
                     * Element B scales to fit into the area of Element A.
                     */
                    new ScaleTransform
                    {
                        // Example: A is 100 by 50 and B is 200 by 100, which gives scale 0.5 on
                        // both axes about B's centre (100, 50), and the translate X becomes A.X +
                        // (100 - 200) / 2, that is A.X - 50.
                        ScaleX = ElementA.Bounds.Width / ElementB.Bounds.Width,
                        ScaleY = ElementA.Bounds.Height / ElementB.Bounds.Height,
                        CenterX = ElementB.Bounds.Width / 2,
                        CenterY = ElementB.Bounds.Height / 2,
                    },

                    /*
                     * Element B rotates to fit into the area of Element A.
                     */
                    new RotateTransform
                    {
                        Angle = ElementA.Rotation - ElementB.Rotation,
                        CenterX = ElementB.Bounds.Width / 2,
                        CenterY = ElementB.Bounds.Height / 2,
                    },
                    
                    /*
                     * Element B moves to match Element A's location.
                     */
                    new TranslateTransform
                    {
                        X = ElementA.Location.X
                        + (ElementA.Bounds.Width - ElementB.Bounds.Width) / 2,   
                        Y = ElementA.Location.Y
                        + (ElementA.Bounds.Height - ElementB.Bounds.Height) / 2,
                    },
                }
            };

            // Start animation used properties.
            if (!Nearly.Equals(ElementB.Bounds.Size, ElementA.Bounds.Size, 0.00001))
            {
                // With no From, each animation runs from the scale set above to 1. The property
                // paths address children by index 0, 1 and 2, so the order of the group's children
                // must not change.
                var animationX = new DoubleAnimation { To = 1 };
                var animationY = new DoubleAnimation { To = 1 };

                Storyboard.SetTarget(animationX, ElementB);
                Storyboard.SetTargetProperty(animationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleX)"));

                Storyboard.SetTarget(animationY, ElementB);
                Storyboard.SetTargetProperty(animationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[0].(ScaleTransform.ScaleY)"));

                _storyboard.Children.Add(animationX);
                _storyboard.Children.Add(animationY);
            }

            if (!Nearly.Equals(ElementB.Rotation, ElementA.Rotation, 0.00001))
            {
                // Animates child 1's angle from A.Rotation - B.Rotation back to 0.
                var animation = new DoubleAnimation { To = 0 };
                Storyboard.SetTarget(animation, ElementB);
                Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(RotateTransform.Angle)"));
                _storyboard.Children.Add(animation);
            }

            // Location uses exact equality, unlike the tolerance checks for size and rotation.
            if (ElementB.Location != ElementA.Location)
            {
                var animationX = new DoubleAnimation { To = ElementB.Location.X };
                var animationY = new DoubleAnimation { To = ElementB.Location.Y };

                Storyboard.SetTarget(animationX, ElementB);
                Storyboard.SetTargetProperty(animationX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(TranslateTransform.X)"));

                Storyboard.SetTarget(animationY, ElementB);
                Storyboard.SetTargetProperty(animationY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(TranslateTransform.Y)"));

                _storyboard.Children.Add(animationX);
                _storyboard.Children.Add(animationY);
            }

            _playing = true;
            _storyboard.Begin();
        }

        public override void StopTransform()
        {
            if (!_playing)
            {
                return;
            }

            _storyboard?.Stop();

            _storyboard = null;

            RestoreState();
        }

        /// <summary>
        /// Bounds are compared exactly and rotation within 0.00001; location is not checked apart
        /// from whatever Bounds holds.
        /// </summary>
        public override bool IsEqual()
        {
            return ElementA.Bounds == ElementB.Bounds
                   && Nearly.Equals(ElementA.Rotation, ElementB.Rotation, 0.00001);
        }

        private void RestoreState()
        {
            if (!_playing)
            {
                return;
            }

            ElementB.BeginAnimation(UIElement.RenderTransformProperty, null);

            // Putting back the saved transform drops the animated group, so B renders with its own
            // transform again.
            ElementB.RenderTransform = _transform;
            _playing = false;
        }
    }
}
