/*
 * Base for 3D visuals that can run per-frame work: turning IsLiveRendering on subscribes to
 * CompositionTarget.Rendering, and each frame then calls the virtual OnCompositionTargetRendering
 * hook. It also caches the Viewport3D that hosts the visual, refreshing it when the visual parent
 * changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Geometry3D
{
    /// <summary>
    /// Visual which can register to the rendering of composition target. call OnCompositionTargetRendering for each tick if required
    /// </summary>
    public abstract class RenderingModelVisual3D : ModelVisual3D
    {
        private Viewport3D _owner;
        private bool _isLiveRendering;

        public bool IsLiveRendering
        {
            get { return _isLiveRendering; }
            set
            {
                if (_isLiveRendering == value)
                {
                    return;
                }
                _isLiveRendering = value;
                if (_isLiveRendering)
                {
                    SubscribeRenderingEvent();
                }
                else
                {
                    UnSubscribeRenderingEvent();
                }
            }
        }

        protected Viewport3D OwnerViewport
        {
            // Looked up lazily; a null left by the parent-change refresh is retried on the next
            // read.
            get { return _owner ?? (_owner = Visual3DHelper.GetViewport3D(this)); }
            private set { _owner = value; }
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            OwnerViewport = Visual3DHelper.GetViewport3D(this);
        }

        protected virtual void OnCompositionTargetRendering()
        {

        }

        #region Rendering

        private void SubscribeRenderingEvent()
        {
            // Removing first keeps the handler from being attached twice. While attached, the
            // static event holds a reference to this visual until IsLiveRendering is set back to
            // false.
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

        #endregion Rendering
    }
}
