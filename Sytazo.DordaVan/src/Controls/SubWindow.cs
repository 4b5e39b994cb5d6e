/*
 * Extends SafeWindow with a themed default style, a Scene property that switches visual states,
 * and a close button from the template. Each Scene change, though not the initial Pc default,
 * moves the window to the visual state named after the new value plus "Scene".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Sytazo.Windows.Controls;
using WindowScene = Sytazo.GurnetUI.Controls.WindowScene;

namespace Sytazo.DordaVan.Controls
{
    [TemplatePart(Name = PartCloseButton, Type = typeof(Button))]
    public class SubWindow : SafeWindow
    {
        private const string PartCloseButton = "PART_CloseButton";
        private Button? _closeButton;

        /// <summary>
        /// 全局场景属性的依赖项属性。
        /// </summary>
        public static readonly DependencyProperty SceneProperty =
            DependencyProperty.Register(nameof(Scene),
                                        typeof(WindowScene),
                                        typeof(SubWindow),
                                        new PropertyMetadata(WindowScene.Pc, OnSceneChanged));

        /// <summary>
        /// 获取或设置窗口的场景。
        /// </summary>
        public WindowScene Scene
        {
            get => (WindowScene)(GetValue(SceneProperty)!);
            set => SetValue(SceneProperty, value);
        }

        private static void OnSceneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d as SubWindow is { } window)
            {
                // Switches without transition animations, so for example Pc becomes state
                // "PcScene".
                VisualStateManager.GoToElementState(window, $"{(WindowScene)e.NewValue}Scene", false);
            }
        }

        static SubWindow()
        {
            // Makes WPF look up the style keyed by SubWindow, not Window's, so the template
            // containing PART_CloseButton applies.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubWindow), new FrameworkPropertyMetadata(typeof(SubWindow)));
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Gives null when the template lacks the part or it is not a Button, so such templates
            // still load.
            _closeButton = GetTemplateChild(PartCloseButton) as Button;

            if (_closeButton is not null)
            {
                // Closes this window when the button is clicked.
                _closeButton.Click += (s, e) => Close();
            }
        }
    }
}
