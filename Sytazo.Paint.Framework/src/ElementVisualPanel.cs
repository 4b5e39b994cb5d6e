/*
 * Keeps plain Visual children in a NotificationVisualCollection and reports exactly those as its
 * visual children. On every collection change it calls the add callback on the move from empty to
 * non-empty and the remove callback on the move back to empty. The panel therefore sits in its
 * parent's visual tree only while it holds at least one visual.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework;

/// <summary>
/// 用于保存渲染子元素
/// </summary>
internal class ElementVisualPanel : FrameworkElement
{
    private readonly Visual _visualParent;
    private readonly Action<Visual> _addVisualChild;
    private readonly Action<Visual> _removeVisualChild;
    private readonly IList<Visual> _childCollection;
    internal ElementVisualPanel(Visual visualParent,
        Action<Visual> addVisualChild, Action<Visual> removeVisualChild) {
        _childCollection = new NotificationVisualCollection(this, this.OnChildrenChanged);
        _visualParent = visualParent ?? throw new ArgumentNullException(nameof(visualParent));
        _addVisualChild = addVisualChild ?? throw new ArgumentNullException(nameof(addVisualChild));
        _removeVisualChild = removeVisualChild ?? throw new ArgumentNullException(nameof(removeVisualChild));
    }

    public IList<Visual> Children => _childCollection;
    private bool _currentlyOutsideVisualTree = true;

    private void OnChildrenChanged(object? sender, EventArgs e) {
        // The sender is the collection itself, already updated. A Clear or the removal of the last
        // item leaves Count at 0, which triggers the detach. The flag is set in finally even if
        // the callback throws.
        if(((IList<Visual>)sender!).Count == 0) {
            if(_currentlyOutsideVisualTree is false) {
                try {
                    this.OnChildrenDisappeared();
                }
                finally {
                    _currentlyOutsideVisualTree = true;
                }
            }
        }
        else {
            if(_currentlyOutsideVisualTree) {
                try {
                    this.OnChildrenAppeared();
                }
                finally {
                    _currentlyOutsideVisualTree = false;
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

    /// <summary>
    /// Sealed so that subclasses such as EffectContainer cannot make the visual children differ
    /// from Children.
    /// </summary>
    protected sealed override int VisualChildrenCount => Children.Count;
    protected sealed override Visual GetVisualChild(int index) => Children[index];
}
