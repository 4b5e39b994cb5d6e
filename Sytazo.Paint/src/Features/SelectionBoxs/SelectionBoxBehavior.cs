/*
 * Attached properties that turn a selection-box handle's transform kind, or a menu-host flag, into
 * device actions on the element they are set on. Each change callback ignores a change to the same
 * value and fetches the element's DeviceActionCollection from DeviceInput. It then removes
 * existing actions of the relevant type and adds the one action that matches the new value.
 * Behavior and RenderBehavior each clear every SelectionBoxAction on the element, not only the
 * ones they added themselves. Values not named in a switch, such as None, leave the element with
 * no selection-box action.
 */
using System.Linq;
using System.Windows;
using Sytazo.Linq;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    ///     框选行为
    /// </summary>
    public static class SelectionBoxBehavior
    {
        /// <summary>
        /// Holds which selection-box action the element's drag performs; the default None adds no
        /// action.
        /// </summary>
        public static readonly DependencyProperty BehaviorProperty =
            DependencyProperty.RegisterAttached("TransformBehavior", typeof(TransformBehavior), typeof(SelectionBoxBehavior),
                new PropertyMetadata(TransformBehavior.None, OnBehaviorPropertyChanged));

        /// <summary>
        /// Same value type as BehaviorProperty, but its callback chooses from a different set of
        /// actions: translate and the eight scale handles share one SelectionBoxTransformAction,
        /// and rotate uses SelectionBoxRotateTransformAction.
        /// </summary>
        public static readonly DependencyProperty RenderBehaviorProperty =
            DependencyProperty.RegisterAttached("RenderBehavior", typeof(TransformBehavior), typeof(SelectionBoxBehavior),
                new PropertyMetadata(TransformBehavior.None, OnRenderBehaviorPropertyChanged));

        /// <summary>
        /// When true, the element carries one BoardMenuAction; defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsMenuHostProperty =
            DependencyProperty.RegisterAttached("IsMenuHost", typeof(bool), typeof(SelectionBoxBehavior),
                new PropertyMetadata(false, OnIsMenuHostChanged));

        public static void SetBehavior(DependencyObject element, TransformBehavior value)
        {
            element.SetValue(BehaviorProperty, value);
        }

        public static TransformBehavior GetBehavior(DependencyObject element)
        {
            return (TransformBehavior) element.GetValue(BehaviorProperty);
        }

        private static void OnBehaviorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (TransformBehavior) e.OldValue;
            var newValue = (TransformBehavior) e.NewValue;
            // Equal old and new values leave the collection unchanged, so assigning the same
            // behavior again does not rebuild its action.
            if (oldValue == newValue)
            {
                return;
            }

            DeviceActionCollection collection = DeviceInput.GetDeviceActions(sender);
            // ToArray copies the matches first, because removing items while enumerating the live
            // collection would break the enumeration. This also removes any SelectionBoxAction
            // added through RenderBehavior.
            collection.OfType<SelectionBoxAction>().ToArray()
                .ForEach(x => collection.Remove(x));

            // Any value not listed here, None included, leaves the element with no selection-box
            // action after the removal above.
            switch (newValue)
            {
            case TransformBehavior.Translate:
            {
                collection.Add(new SelectionBoxTranslateAction());
            }

                break;
            case TransformBehavior.Rotate:
            {
                collection.Add(new SelectionBoxRotateAction());
            }

                break;
            // All eight scale handles share one action type; the exact handle value is passed in
            // through its SelectionBoxBehavior property.
            case TransformBehavior.ScaleTopLeft:
            case TransformBehavior.ScaleTopCenter:
            case TransformBehavior.ScaleTopRight:
            case TransformBehavior.ScaleLeftCenter:
            case TransformBehavior.ScaleRightCenter:
            case TransformBehavior.ScaleBottomLeft:
            case TransformBehavior.ScaleBottomCenter:
            case TransformBehavior.ScaleBottomRight:
                {
                    collection.Add(new SelectionBoxScaleAction() {SelectionBoxBehavior = newValue});
                    break;
                }

            // Only ChangeRotateOrigin maps to the rotation-center handle.
            case TransformBehavior.ChangeRotateOrigin:
                collection.Add(new SelectionBoxChangeOriginAction());
                break;
            }
        }

        public static void SetRenderBehavior(DependencyObject element, TransformBehavior value)
        {
            element.SetValue(RenderBehaviorProperty, value);
        }

        public static TransformBehavior GetRenderBehavior(DependencyObject element)
        {
            return (TransformBehavior) element.GetValue(RenderBehaviorProperty);
        }

        private static void OnRenderBehaviorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (TransformBehavior) e.OldValue;
            var newValue = (TransformBehavior) e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }

            DeviceActionCollection collection = DeviceInput.GetDeviceActions(d);
            // Same removal as in OnBehaviorPropertyChanged, so setting RenderBehavior also drops
            // an action added through Behavior.
            collection.OfType<SelectionBoxAction>().ToArray()
                .ForEach(x => collection.Remove(x));

            switch (newValue)
            {
            // Unlike Behavior, Translate is grouped with the scale handles here, and the chosen
            // value is stored in the action's Behavior property.
            case TransformBehavior.ScaleTopLeft:
            case TransformBehavior.ScaleTopCenter:
            case TransformBehavior.ScaleTopRight:
            case TransformBehavior.ScaleLeftCenter:
            case TransformBehavior.Translate:
            case TransformBehavior.ScaleRightCenter:
            case TransformBehavior.ScaleBottomLeft:
            case TransformBehavior.ScaleBottomCenter:
            case TransformBehavior.ScaleBottomRight:
                {
                    collection.Add(new SelectionBoxTransformAction() {Behavior = newValue});
                    break;
                }

            case TransformBehavior.Rotate:
            {
                collection.Add(new SelectionBoxRotateTransformAction());
            }

                break;
            // ChangeRotateOrigin adds the same action type under both properties.
            case TransformBehavior.ChangeRotateOrigin:
                collection.Add(new SelectionBoxChangeOriginAction());
                break;
            }
        }

        public static void SetIsMenuHost(UIElement element, bool value)
        {
            element.SetValue(IsMenuHostProperty, value);
        }

        public static bool GetIsMenuHost(UIElement element)
        {
            return (bool) element.GetValue(IsMenuHostProperty);
        }

        private static void OnIsMenuHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (bool) e.OldValue;
            var newValue = (bool) e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }

            DeviceActionCollection collection = DeviceInput.GetDeviceActions(d);
            // Only BoardMenuAction instances are removed, so selection-box actions on the same
            // element stay in place.
            collection.OfType<BoardMenuAction>().ToArray().ForEach(x => collection.Remove(x));
            // False leaves the element without a menu action.
            if (newValue)
            {
                var action = new BoardMenuAction();
                collection.Add(action);
            }
        }
    }
}
