/*
 * Hosts a BoardMenuTouchVisualizerControl in the adorner layer of a slide element and relays the
 * control's completion through WaitEnough. ShowAndWait creates the adorner on its first call and
 * reuses it afterwards, moving the control to the point translated into the render source's
 * coordinates. Close removes and stops it and clears all three fields, so the next ShowAndWait
 * builds a fresh adorner.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint.Features.Transformation;

public class BoardMenuTouchVisualizer
{
    private AdornerLayer _AdornerLayer;
    private Adorner _Adorner;
    private BoardMenuTouchVisualizerControl _AdornerImplement;

    public void ShowAndWait(UIElement slide, Point position)
    {
        var renderSource = Board.GetRenderSource(slide);
        if (_Adorner == null)
        {
            _AdornerLayer = AdornerLayer.GetAdornerLayer(slide);
            // With no adorner layer the method returns without showing anything, so WaitEnough
            // never fires for this call.
            if (_AdornerLayer == null)
                return;

            _AdornerImplement = new BoardMenuTouchVisualizerControl { WaitEnough = OnWaitEnough };
            // The adorner is not hit-testable, so touches and clicks pass through to the board
            // beneath.
            _Adorner = new ContentAdorner(renderSource, _AdornerImplement) { IsHitTestVisible = false };
            _AdornerLayer.Add(_Adorner);
        }

        _AdornerImplement.Position = slide.TranslatePoint(position, renderSource);

        _AdornerImplement.Show();
    }

    public void Close()
    {
        if (_Adorner != null)
        {
            _AdornerLayer.Remove(_Adorner);
            _AdornerImplement.Close();
        }

        _AdornerImplement = null;
        _AdornerLayer = null;
        _Adorner = null;
    }

    private void OnWaitEnough()
    {
        WaitEnough?.Invoke();
    }

    private Action _WaitEnough;

    public Action WaitEnough
    {
        get => _WaitEnough;
        set => _WaitEnough = value;
    }
}
