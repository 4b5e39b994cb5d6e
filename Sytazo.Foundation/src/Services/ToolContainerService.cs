using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.Windows;
using Sytazo.Windows.Environments;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// The main window's tool container: the docked panels, registered by name and shown or hidden only as they
    /// agree, and a button for each utility.
    /// </summary>
    public class ToolContainerService
    {
        private readonly Dictionary<string, IDockedPanel> _panels = new Dictionary<string, IDockedPanel>();
        private bool _isHorizontallyInversed;

        /// <summary>
        /// Where the docked panels are put (set by the main window).
        /// </summary>
        public Panel PanelHost { get; set; }

        /// <summary>
        /// Where the utility buttons are put (set by the main window).
        /// </summary>
        public Panel UtilitiesHost { get; set; }

        /// <summary>
        /// The tools are mirrored to the other side of the window.
        /// </summary>
        public bool IsHorizontallyInversed
        {
            get => _isHorizontallyInversed;
            set
            {
                if (_isHorizontallyInversed == value)
                {
                    return;
                }
                _isHorizontallyInversed = value;
                InversionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler InversionChanged;

        /// <summary>
        /// Puts the panel (a UIElement) into the panel host, hidden until <see cref="ShowPanel"/>.
        /// </summary>
        public void RegisterPanel(string name, IDockedPanel panel)
        {
            _panels[name] = panel;
            var element = (UIElement)panel;
            element.Visibility = Visibility.Collapsed;
            PanelHost.Children.Add(element);
        }

        /// <summary>
        /// Asks the panel, then shows it unless it cancelled; false when it is not shown.
        /// </summary>
        public bool ShowPanel(string name)
        {
            if (!_panels.TryGetValue(name, out var panel))
            {
                return false;
            }
            var args = new DockPanelActionArgs();
            panel.Show(args);
            if (args.IsCanceled)
            {
                return false;
            }
            var element = (UIElement)panel;
            element.Visibility = Visibility.Visible;
            if (args.UseDefaultStoryboard)
            {
                element.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.3)));
            }
            return true;
        }

        /// <summary>
        /// Asks the panel, then hides it unless it cancelled a hide that was not forced; false when it stays.
        /// </summary>
        public bool HidePanel(string name, bool isForce)
        {
            if (!_panels.TryGetValue(name, out var panel))
            {
                return false;
            }
            var args = new DockPanelActionArgs { IsForce = isForce };
            panel.Hide(args);
            if (args.IsCanceled && !isForce)
            {
                return false;
            }
            var element = (UIElement)panel;
            if (args.UseDefaultStoryboard)
            {
                var fade = new DoubleAnimation(0, TimeSpan.FromSeconds(0.3)) { FillBehavior = FillBehavior.Stop };
                fade.Completed += (s, e) => element.Visibility = Visibility.Collapsed;
                element.BeginAnimation(UIElement.OpacityProperty, fade);
            }
            else
            {
                element.Visibility = Visibility.Collapsed;
            }
            return true;
        }

        /// <summary>
        /// A button per utility in the utilities host; a click starts the utility.
        /// </summary>
        public void AddUtilities(IEnumerable<Lazy<UtilitiesBase, IUtilitiesMetadata>> utilities)
        {
            foreach (var utility in utilities)
            {
                var button = new Button { Content = Lang.Get(utility.Metadata.UtilitiesClass.Name) };
                button.Click += (s, e) => utility.Value.StartUp();
                UtilitiesHost.Children.Add(button);
            }
        }
    }
}
