/*
 * Draws nothing by itself: each render pass hands the DrawingContext to the OnRendering
 * subscribers. It is sized to the adorned element when constructed, and the static CreateOverride
 * lets callers replace how Create builds instances.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    public class AnimationAdorner : Adorner
    {
        private Action<DrawingContext> _onRendering;
        private static Func<FrameworkElement, AnimationAdorner> s_createOverride;

        public event Action<DrawingContext> OnRendering
        {
            add { _onRendering += value; }
            remove { _onRendering -= value; }
        }

        public AnimationAdorner(FrameworkElement adornedElement)
            : base(adornedElement)
        {
            // Size is a snapshot of the element's ActualWidth and ActualHeight at construction;
            // later layout changes are not picked up.
            Width = adornedElement.ActualWidth;
            Height = adornedElement.ActualHeight;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_onRendering != null)
            {
                _onRendering(drawingContext);
            }
        }

        /// <summary>
        /// Uses CreateOverride when one is set, which affects every caller, and otherwise
        /// constructs the default adorner.
        /// </summary>
        public static AnimationAdorner Create(FrameworkElement adornedElement)
        {
            if (s_createOverride != null)
            {
                return s_createOverride(adornedElement);
            }

            return new AnimationAdorner(adornedElement);
        }

        public static Func<FrameworkElement, AnimationAdorner> CreateOverride
        {
            get { return s_createOverride; }
            set { s_createOverride = value; }
        }

        /// <summary>
        /// Returns the Width and Height taken in the constructor, not the element's current size.
        /// </summary>
        public Size GetElementDesiredSize()
        {
            return new Size(Width, Height);
        }
    }
}
