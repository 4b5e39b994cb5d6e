/*
 * Owns a UIElementCollection of logical children, sizes itself to its largest child, stretches
 * every child over its whole area and paints an optional Background. It adds itself to its parent
 * through the supplied add callback only while it has something to show. That means a non-panel
 * child, a nested panel that itself has such content, or a non-null Background. It removes itself
 * through the remove callback once none of these remains. Child changes, Background changes and
 * each render pass all re-run this check, and a flag stops a callback from firing twice in a row
 * for the same state.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework;

/// <summary>
/// 一个用于保存逻辑子元素容器
/// </summary>
internal class ElementLogicalPanel : FrameworkElement
{
    private readonly UIElement _logicalParent;
    private readonly Action<Visual> _addVisualChild;
    private readonly Action<Visual> _removeVisualChild;
    private readonly global::System.Windows.Controls.UIElementCollection _childCollection;

    public static readonly DependencyProperty BackgroundProperty =
        DependencyProperty.Register(
                nameof(Background),
                typeof(Brush),
                typeof(ElementLogicalPanel),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                    OnBackgroundChanged));

    public ElementLogicalPanel(FrameworkElement logicalParent,
        Action<Visual> addVisualChild, Action<Visual> removeVisualChild) {
        // The collection treats this panel as the visual parent and logicalParent as the logical
        // parent; every mutation calls OnChildrenChanged, which re-evaluates attachment.
        _childCollection = new NotificationUIElementCollection(this, logicalParent,
            this.OnChildrenChanged);
        _logicalParent = logicalParent ?? throw new ArgumentNullException(nameof(logicalParent));
        _addVisualChild = addVisualChild ?? throw new ArgumentNullException(nameof(addVisualChild));
        _removeVisualChild = removeVisualChild ?? throw new ArgumentNullException(nameof(removeVisualChild));
    }

    public Brush Background {
        get { return (Brush)GetValue(BackgroundProperty); }
        set { SetValue(BackgroundProperty, value); }
    }

    public global::System.Windows.Controls.UIElementCollection Children => _childCollection;
    /// <summary>
    /// The check is recursive, so a nested panel counts only if its own subtree holds a non-panel
    /// element. For example, a panel whose only child is an empty panel reports false; putting a
    /// Rectangle into the inner panel makes both report true.
    /// </summary>
    internal bool ContainsValidContent =>
        Children.OfType<UIElement>().Any(x => x switch {
            ElementLogicalPanel panel => panel.ContainsValidContent,
            _ => true,
        });

    protected override int VisualChildrenCount => Children.Count;
    protected override Visual GetVisualChild(int index) => Children[index];
    protected override IEnumerator LogicalChildren => Children.GetEnumerator();
    /// <summary>
    /// Takes the per-axis maximum of the children's desired sizes. Children of 100×20 and 40×80
    /// give 100×80, and no children give 0×0.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize) {
        var resultSize = new Size();
        foreach (UIElement child in Children.OfType<UIElement>()) {
            child.Measure(availableSize);
            var desiredSize = child.DesiredSize;
            resultSize.Width = Math.Max(desiredSize.Width, resultSize.Width);
            resultSize.Height = Math.Max(desiredSize.Height, resultSize.Height);
        }

        return resultSize;
    }

    /// <summary>
    /// Every child is placed at the origin with the full final size, so children overlap instead of
    /// stacking.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize) {
        foreach (UIElement child in Children.OfType<UIElement>()) {
            child.Arrange(new Rect(finalSize));
        }

        return finalSize;
    }

    /// <summary>
    /// Both the brush and the pen may be null here, in which case nothing is drawn. The attachment
    /// check follows so that each render pass re-confirms it.
    /// </summary>
    protected override void OnRender(DrawingContext dc) {
        dc.DrawRectangle(this.Background,
            null,
            new Rect(0, 0, this.ActualWidth, this.ActualHeight));
        this.UpdateVisualTree();
    }

    /// <summary>
    /// Starts true because a new panel has not yet been handed to the add callback; only
    /// UpdateVisualTree reads or changes it.
    /// </summary>
    private bool _currentlyOutsideVisualTree = true;

    private void OnChildrenChanged(object? sender, EventArgs e) => this.UpdateVisualTree();
    private static void OnBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
        ((ElementLogicalPanel)d).UpdateVisualTree();
    /// <summary>
    /// The finally blocks set the flag even when a callback throws, so a failed add or remove is
    /// not retried on the next change while the state stays the same.
    /// </summary>
    private void UpdateVisualTree() {
        if (ContainsValidContent || Background is not null) {
            if (_currentlyOutsideVisualTree) {
                try {
                    this.OnChildrenAppeared();
                }
                finally {
                    _currentlyOutsideVisualTree = false;
                }
            }
        }
        else {
            if (_currentlyOutsideVisualTree is false) {
                try {
                    this.OnChildrenDisappeared();
                }
                finally {
                    _currentlyOutsideVisualTree = true;
                }
            }
        }
    }
    private void OnChildrenAppeared() {
        _addVisualChild.Invoke(this);
    }
    private void OnChildrenDisappeared() {
        _removeVisualChild.Invoke(this);
    }
}
