/*
 * Provides a non-interactive Canvas inside a board Element, where helper visuals can be placed.
 * The static constructor turns off selection for this type and registers a display text with the
 * localization sources. Each instance is locked and hidden from hit testing, and while loaded it
 * is sized to its parent's actual size by bindings that are cleared on unload. Children is hidden
 * with new, so Add, Remove, Clear, AddRange and Count all act on the inner Canvas rather than the
 * Element's own children. Transforms are refused through the attribute, and TransformedBounds is a
 * fixed 1×1 rect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Localization;

namespace Sytazo.Paint.Framework.Elements
{
    /// <summary>
    /// 板块中放置功能性元素的面板
    /// </summary>
    /// <remarks>
    /// <para>仅作为一个画布，禁用所有交互，非常简单</para>
    /// </remarks>
    [Transform(PermittedTransforms.None)]
    internal class UtilitiesPanelElement : Element, ITransformedBounds, IPermittedTransform
    {
        /// <summary>
        /// Assigned only in the constructor, before any member can read Children.
        /// </summary>
        [NotNull] private Canvas panel;

        static UtilitiesPanelElement()
        {
            // 面板无法选中
            ElementSelectionExtensions.CanSelectProperty.OverrideMetadata(typeof(UtilitiesPanelElement), new PropertyMetadata(false));
            // Registers the text under the language that is current when the type is first used.
            Lang.Sources.Add(new DictionaryLanguageSource
            {
                [Lang.Current] = new Dictionary<string, string>
                {
                    ["Lang.Element.Type.UtilitiesPanelElement"] = "UtilitiesPanelElement"
                }
            });
        }

        /// <inheritdoc />
        internal UtilitiesPanelElement()
        {
            panel = new Canvas();
            // base.Children is the Element's own collection, whereas the new Children property
            // points at the canvas.
            base.Children.Add(panel);
            // Pointer input passes through the panel and its children to whatever lies beneath.
            IsHitTestVisible = false;
            this.SetIsLocked(true);
            Loaded += PanelElement_Loaded;
            Unloaded += PanelElement_Unloaded;
        }

        private void PanelElement_Unloaded(object sender, RoutedEventArgs e)
        {
            // 清除绑定
            BindingOperations.ClearBinding(this, WidthProperty);
            // Clearing on unload leaves Width and Height to be bound afresh to whichever parent
            // the panel has at its next load.
            BindingOperations.ClearBinding(this, HeightProperty);
        }

        private void PanelElement_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a FrameworkElement parent offers ActualWidth and ActualHeight to bind to;
            // otherwise the size stays unset.
            if (Parent is FrameworkElement element)
            {
                SetBinding(WidthProperty, new Binding(ActualWidthProperty.Name) { Source = element, Mode = BindingMode.OneWay });
                SetBinding(HeightProperty, new Binding(ActualHeightProperty.Name) { Source = element, Mode = BindingMode.OneWay });
            }
        }

        /// <summary>
        /// 添加一个元素。
        /// </summary>
        /// <param name="element">元素。</param>
        /// <exception cref="ArgumentNullException"><paramref name="element"/> 为 <see langword="null"/></exception>
        public void Add([NotNull] UIElement element)
        {
            // Throws here instead of passing a null on to the canvas collection.
            if (element == null) throw new ArgumentNullException(nameof(element));
            Children.Add(element);
        }

        /// <summary>
        /// 移除一个元素。
        /// </summary>
        /// <param name="element">元素。</param>
        public void Remove(UIElement element)
        {
            Children.Remove(element);
        }

        /// <summary>
        /// 清除所有元素。
        /// </summary>
        public void Clear()
        {
            Children.Clear();
        }

        /// <summary>
        /// 添加一个范围的元素。
        /// </summary>
        /// <param name="elements">元素。</param>
        /// <exception cref="ArgumentNullException"><paramref name="elements"/> 为 <see langword="null"/></exception>
        public void AddRange([NotNull] IEnumerable<UIElement> elements)
        {
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            // If Add throws on a null entry, the elements added before it stay in the panel.
            foreach (var element in elements)
            {
                Add(element);
            }
        }

        /// <summary>
        /// 获取元素的数量。
        /// </summary>
        public int Count => Children.Count;

        /// <summary>
        /// 获取所有子元素。
        /// </summary>
        public new UIElementCollection Children => panel.Children;

        /// <inheritdoc />
        Rect ITransformedBounds.TransformedBounds { get; } = new Rect(new Size(1, 1));

        /// <inheritdoc />
        PermittedTransforms IPermittedTransform.PermittedTransform { get; } = PermittedTransforms.None;
    }
}
