/*
 * Gives 3D visuals a per-frame hook. Turning IsLiveRendering on subscribes to the WPF
 * CompositionTarget.Rendering event, which forwards each frame to the overridable
 * OnCompositionTargetRendering, and turning it off unsubscribes. The class also caches the
 * Viewport3D that hosts the visual and refreshes it when the visual parent changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 支持渲染事件的<see cref="ModelVisual3D"/>
    /// </summary>
    public abstract class RenderingModelVisual3D : ModelVisual3D
    {
        /// <summary>
        /// Assigning the current value returns early, so the handler is not added or removed twice.
        /// While subscribed, the static Rendering event holds a reference to this visual.
        /// </summary>
        public bool IsLiveRendering
        {
            get => isLiveRendering;
            set
            {
                if (isLiveRendering == value)
                {
                    return;
                }

                isLiveRendering = value;
                if (isLiveRendering)
                {
                    SubscribeRenderingEvent();
                }
                else
                {
                    UnSubscribeRenderingEvent();
                }
            }
        }

        private Viewport3D ownerViewport;

        protected Viewport3D OwnerViewport
        {
            // The viewport is looked up lazily. A null result is not cached, so the lookup runs
            // again on the next read.
            get => ownerViewport ?? (ownerViewport = Visual3DHelper.GetViewport3D(this));
            private set => ownerViewport = value;
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // Re-parenting can move the visual into a different viewport, so the cached viewport
            // is replaced here rather than kept.
            OwnerViewport = Visual3DHelper.GetViewport3D(this);
        }

        protected virtual void OnCompositionTargetRendering()
        {
        }

        private bool isLiveRendering;

        private void SubscribeRenderingEvent()
        {
            // Removing the handler first means that repeated subscription still leaves only one
            // handler attached.
            CompositionTarget.Rendering -= CompositionTargetOnRendering;
            CompositionTarget.Rendering += CompositionTargetOnRendering;
        }

        private void UnSubscribeRenderingEvent()
        {
            CompositionTarget.Rendering -= CompositionTargetOnRendering;
        }

        private void CompositionTargetOnRendering(object sender, EventArgs e)
        {
            OnCompositionTargetRendering();
        }

        protected RenderingModelVisual3D()
        {
        }
    }
}
