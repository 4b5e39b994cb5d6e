/*
 * Holds an immutable record of a run property change: which PropertyType changed, plus the full
 * RunProperty before and after. ImageChar.StyleAdapter compares a previous instance's NewValue
 * font size with a new one to decide whether to resize.
 */
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Extensions
{
    public class PropertyChangedArgs
    {
        public PropertyChangedArgs(PropertyType type, RunProperty oldValue, RunProperty newValue)
        {
            _property = type;
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public RunProperty OldValue => _oldValue;

        public RunProperty NewValue => _newValue;

        public PropertyType Property => _property;

        private readonly RunProperty _oldValue;

        private readonly RunProperty _newValue;

        private readonly PropertyType _property;
    }
}
