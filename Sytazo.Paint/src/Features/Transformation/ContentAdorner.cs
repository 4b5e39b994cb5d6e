/*
 * Shows one UIElement in the adorner layer over the adorned element, as its only visual child,
 * measured against the constraint and arranged to fill the size layout gives.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Transformation;

/// <summary>
/// An adorner that shows one element over the adorned element, sized to it.
/// </summary>
internal class ContentAdorner : Adorner
{
    private readonly UIElement _content;

    public ContentAdorner(UIElement adornedElement, UIElement content) : base(adornedElement)
    {
        _content = content;
        AddVisualChild(content);
    }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index) => _content;

    protected override Size MeasureOverride(Size constraint)
    {
        _content.Measure(constraint);
        // The adorner takes the adorned element's rendered size, whatever the content asks for.
        return AdornedElement.RenderSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        _content.Arrange(new Rect(finalSize));
        return finalSize;
    }
}
