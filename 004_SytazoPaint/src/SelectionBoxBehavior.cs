/*
 * Defines attached properties that turn a part of the selection box into an input handle. Setting
 * Behavior or RenderBehavior removes every SelectionBoxAction from the part's device action
 * collection and adds the one that matches the new value. IsMenuHost adds or removes a
 * BoardMenuAction. Both transform properties clear the same action type, so setting one on a part
 * also removes the actions the other added.
 */
using Sytazo.Windows;
using Sytazo.Windows.Input;
using Sytazo.Linq;
using System.Linq;
using Sytazo.Windows.Controls;
using System.Windows;
using Sytazo.Windows.Extensions;

namespace Sytazo.Paint
{
    public static class SelectionBoxBehavior
    {
        #region Behavior

        /// <summary>
        /// Registered under the name "TransformBehavior" rather than "Behavior". The default, None,
        /// adds no action.
        /// </summary>
        public static readonly DependencyProperty BehaviorProperty =
            DependencyProperty.RegisterAttached("TransformBehavior", typeof(TransformBehavior), typeof(SelectionBoxBehavior), new PropertyMetadata(TransformBehavior.None, OnBehaviorPropertyChanged));

        public static void SetBehavior(DependencyObject element, TransformBehavior value) => element.SetValue(BehaviorProperty, value);

        public static TransformBehavior GetBehavior(DependencyObject element) => (TransformBehavior)element.GetValue(BehaviorProperty);

        private static void OnBehaviorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TransformBehavior oldValue = (TransformBehavior)e.OldValue;
            TransformBehavior newValue = (TransformBehavior)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            DeviceActionCollection actions = DeviceInput.GetDeviceActions(sender);
            // Clear old actions
            actions.OfType<SelectionBoxAction>().ToArray().ForEach(x => actions.Remove(x));

            // Set selected element translate behavior
            switch (newValue)
            {
                // Any value not listed, None among them, leaves the part with no selection box
                // action once the cleanup has run.
                case TransformBehavior.Translate:
                    actions.Add(new SelectionBoxTranslateAction());
                    break;
                case TransformBehavior.Rotate:
                    actions.Add(new SelectionBoxRotateAction());
                    break;
                // All eight edge and corner handles share one scale action type, and each instance
                // carries the handle's behavior value.
                case TransformBehavior.ScaleLeftCenter:
                case TransformBehavior.ScaleTopLeft:
                case TransformBehavior.ScaleTopCenter:
                case TransformBehavior.ScaleTopRight:
                case TransformBehavior.ScaleRightCenter:
                case TransformBehavior.ScaleBottomRight:
                case TransformBehavior.ScaleBottomCenter:
                case TransformBehavior.ScaleBottomLeft:
                    actions.Add(new SelectionBoxScaleAction() { SelectionBoxBehavior = newValue });
                    break;
                // Changing the rotation origin uses the same action type under both properties.
                case TransformBehavior.ChangeRotateOrigin:
                    actions.Add(new SelectionBoxChangeOriginAction());
                    break;

            }
        }

        #endregion

        #region RenderBehavior

        /// <summary>
        /// 设置RotationPanel的转换类型
        /// 默认为None
        /// </summary>
        public static readonly DependencyProperty RenderBehaviorProperty =
            DependencyProperty.RegisterAttached("RenderBehavior", typeof(TransformBehavior), typeof(SelectionBoxBehavior), new PropertyMetadata(TransformBehavior.None, OnRenderBehaviorPropertyChanged));

        public static void SetRenderBehavior(DependencyObject element, TransformBehavior value) => element.SetValue(RenderBehaviorProperty, value);
        public static TransformBehavior GetRenderBehavior(DependencyObject element) => (TransformBehavior)element.GetValue(RenderBehaviorProperty);

        private static void OnRenderBehaviorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TransformBehavior oldValue = (TransformBehavior)e.OldValue;
            TransformBehavior newValue = (TransformBehavior)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            DeviceActionCollection actions = DeviceInput.GetDeviceActions(d);
            // Clear old actions
            actions.OfType<SelectionBoxAction>().ToArray().ForEach(x => actions.Remove(x));

            // Unlike Behavior, Translate is grouped here with the scale handles into a single
            // SelectionBoxTransformAction that carries the value, and rotation uses a separate
            // rotate transform action.
            switch (newValue)
            {
                case TransformBehavior.ScaleLeftCenter:
                case TransformBehavior.Translate:
                case TransformBehavior.ScaleTopLeft:
                case TransformBehavior.ScaleTopCenter:
                case TransformBehavior.ScaleTopRight:
                case TransformBehavior.ScaleRightCenter:
                case TransformBehavior.ScaleBottomRight:
                case TransformBehavior.ScaleBottomCenter:
                case TransformBehavior.ScaleBottomLeft:
                    actions.Add(new SelectionBoxTransformAction() { Behavior = newValue });
                    break;
                case TransformBehavior.Rotate:
                    actions.Add(new SelectionBoxRotateTransformAction());
                    break;
                case TransformBehavior.ChangeRotateOrigin:
                    actions.Add(new SelectionBoxChangeOriginAction());
                    break;
            }
        }
        #endregion

        #region IsMenuHost
        /// <summary>
        /// Defaults to false, so an element is not a menu host until this is set.
        /// </summary>
        public static readonly DependencyProperty IsMenuHostProperty =
            DependencyProperty.RegisterAttached("IsMenuHost", typeof(bool), typeof(SelectionBoxBehavior), new PropertyMetadata(false, OnIsMenuHostChanged));

        public static void SetIsMenuHost(UIElement element, bool value) => element.SetValue(IsMenuHostProperty, value);
        public static bool GetIsMenuHost(UIElement element) => (bool)element.GetValue(IsMenuHostProperty);

        private static void OnIsMenuHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            DeviceActionCollection actions = DeviceInput.GetDeviceActions(d);
            // Clear old actions
            actions.OfType<BoardMenuAction>().ToArray().ForEach(x => actions.Remove(x));

            // Turning the flag off leaves the element with no menu action.
            if (newValue)
            {
                actions.Add(new BoardMenuAction());
            }
        }
        #endregion
    }
}
