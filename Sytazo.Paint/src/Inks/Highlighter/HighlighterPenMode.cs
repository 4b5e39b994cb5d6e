/*
 * Pen mode that draws highlighter strokes. On switch-on it loads the slide's highlighter settings.
 * Each dynamic ink it then creates carries the opacity from those settings and turns finished
 * strokes into highlighter inks.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.Highlighter;

public class HighlighterPenMode : HardPenMode
{
    protected override DynamicInk CreateDynamicInk()
    {
        // The object initializer runs after the constructor, so the opacity from the settings
        // replaces the fixed 0.3 set there; each ink also gets a fresh id.
        return new HighlighterSegmentedRenderingDynamicInk(base.CurrentSlide, InkBoardSettings)
        {
            InkId = Guid.NewGuid().ToString("N"),
            Opacity = HighlighterWritingModeSettings.HighlighterOpacity
        };
    }

    protected HighlighterWritingModeSettings HighlighterWritingModeSettings { get; private set; }

    protected override void OnSwitchOn()
    {
        HighlighterWritingModeSettings = CurrentSlide.GetSettings<HighlighterWritingModeSettings>();
        base.OnSwitchOn();
    }

    protected class HighlighterSegmentedRenderingDynamicInk : HardPenDynamicInk
    {
        public HighlighterSegmentedRenderingDynamicInk(UIElement adornedElement, InkBoardSettings state)
            : base(adornedElement, state)
        {
            base.Opacity = 0.3;
        }

        protected override Framework.Element ToInk(CombinedStroke stroke)
        {
            var highlighterInk = HighlighterInk.CreateHighlighterInkFromSlideStroke(stroke);
            highlighterInk.HighlighterOpacity = Opacity;
            return highlighterInk;
        }
    }
}
