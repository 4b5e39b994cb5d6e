/*
 * Keeps one pending spot rectangle and, when OnChanged runs, asks the calculator for an offset
 * from the control's visible bounds and that spot, then scrolls the control by the offset. The
 * spot is cleared on each call, so calls made without a new spot do nothing.
 */
using System.Windows;
using Sytazo.Windows.Mathematics;
using System;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.Controls.Navigation;

internal class AttractiveScrollViewerSpotChangedTranslator
{
    #region SpotBounds

    /// <summary>
    /// The spot waiting to be scrolled toward; null means there is nothing to do.
    /// </summary>
    private Rect? _spotBounds;

   
    public Rect? SpotBounds
    {
        get { return _spotBounds; }
        set { _spotBounds = value; }
    }

    #endregion

    public AttractiveScrollViewerSpotChangedTranslator([NotNull] IScrollTranslatorControl scrollTranslator, [NotNull] ScrollViewerBoundsCalculator calculator)
    {
        this.ScrollTranslator = scrollTranslator;
        this._calculator = calculator;
    }


    private IScrollTranslatorControl _scrollTranslator;

    public IScrollTranslatorControl ScrollTranslator
    {
        get => _scrollTranslator;
        set => _scrollTranslator = value;
    }

    private readonly ScrollViewerBoundsCalculator _calculator;

    public ScrollViewerBoundsCalculator Calculator => _calculator;

    public void OnChanged()
    {

        if (SpotBounds is null)
        {
            return;
        }

        var spot = SpotBounds.Value;
        // Cleared before translating so each spot is handled once; a second OnChanged without a
        // new spot returns at the null check above.
        SpotBounds = null;
        var offset = this.Calculator.TranslateToAttractiveSpotBounds(this.ScrollTranslator.VisibleBounds, spot);
        // A zero or near-zero offset skips Translate, so no scroll is requested when the spot
        // needs no movement.
        if (Nearly.Equals(offset, default(Vector)) is false)
        {
            this.ScrollTranslator.Translate(offset);
        }
    }
}
