/*
 * Holds a Board's effect visuals as plain Visual children of an ElementVisualPanel, so the
 * container joins its parent's visual tree only while at least one effect is present.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework;

/// <summary>
/// 作为 <see cref="Board" /> 效果的容器，但不负责逻辑呈现
/// </summary>
internal class EffectContainer : ElementVisualPanel
{
    internal EffectContainer(UIElement visualParent,
        Action<Visual> addVisualChild, Action<Visual> removeVisualChild)
        : base(visualParent, addVisualChild, removeVisualChild) {
        // With hit testing off, effects never intercept pointer input meant for the elements
        // beneath them.
        IsHitTestVisible = false;
    }

    public void AddEffect(Visual effect) => Children.Add(effect);
    public void InsertEffect(int index, Visual effect) => Children.Insert(index, effect);
    public void RemoveEffect(Visual effect) => Children.Remove(effect);
}
