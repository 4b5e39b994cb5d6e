/*
 * Shows the long-press indicator control in an adorner on the render source's adorner layer, and
 * forwards the control's completion as WaitEnough. The adorner is created on the first ShowAndWait
 * and reused by later calls, which only move and restart the control. Close removes it and clears
 * all state, so the next call builds a fresh one.
 */
using Sytazo.Windows.Controls;

using System;
using System.Windows;
using System.Windows.Documents;

namespace Sytazo.Paint
{
    internal class BoardMenuTouchVisualizer
    {
        private AdornerLayer _layer;
        private Adorner _adorner;
        private BoardMenuTouchVisualizerControl _visualizer;
        internal void ShowAndWait(UIElement slide, Point position)
        {
            var renderSource = Board.GetRenderSource(slide);
            if (this._adorner == null)
            {
                this._layer = AdornerLayer.GetAdornerLayer(slide);
                if (this._layer == null)
                {
                    // With no adorner layer nothing is shown and WaitEnough never fires.
                    return;
                }

                this._visualizer = new BoardMenuTouchVisualizerControl { WaitEnough = this.OnWaitEnough };
                this._adorner = new ContentAdorner(renderSource, this._visualizer)
                {
                    IsHitTestVisible = false,
                };
                this._layer.Add(this._adorner);
            }
            // The position arrives in the slide's coordinates and is converted into the render
            // source's coordinates.
            this._visualizer.Position = slide.TranslatePoint(position, renderSource);
            this._visualizer.Show();
        }

        internal void Close()
        {
            if (this._adorner != null)
            {
                this._layer.Remove(this._adorner);
                this._visualizer.Close();
            }
            this._visualizer = null;
            this._layer = null;
            this._adorner = null;
        }

        private void OnWaitEnough()
        {
            WaitEnough?.Invoke();
        }

        internal Action WaitEnough { get; set; }
    }
}
