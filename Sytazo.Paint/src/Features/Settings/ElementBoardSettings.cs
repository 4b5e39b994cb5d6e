/*
 * Two board flags, element transform and selection inside groups, both false by default. Their
 * setters write the field directly rather than through SetValue, so whatever SetValue does on
 * change does not run here.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features.Settings {
    public class ElementBoardSettings : BoardSettings {
        public bool IsElementTransformEnabled {
            get => _isElementTransformEnabled;
            set => _isElementTransformEnabled = value;
        }

        public bool IsGroupInnerSelectionEnabled {
            get => _isGroupInnerSelectionEnabled;
            set => _isGroupInnerSelectionEnabled = value;
        }

        private bool _isElementTransformEnabled;
        private bool _isGroupInnerSelectionEnabled;
    }
}
