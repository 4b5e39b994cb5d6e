/*
 * A single board flag for selection inside groups, false by default, written directly instead of
 * through SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features.Settings {
    public class GroupSettings : BoardSettings {
        public bool IsInnerSelectionEnabled {
            get => _isInnerSelectionEnabled;
            set => _isInnerSelectionEnabled = value;
        }

        private bool _isInnerSelectionEnabled;
    }
}
