/*
 * Wraps either a Windows Forms or a WPF data object behind one pair of lookup methods, so callers
 * can read clipboard data of either kind the same way. Each constructor rejects null and fills
 * exactly one of the two fields. Both lookups return false or null for a null or empty format
 * before touching either object.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    internal class DataObjectAdapter
    {
        private readonly System.Windows.Forms.IDataObject _formsDataObj;
        private readonly System.Windows.IDataObject _wpfDataObj;

        internal DataObjectAdapter([Diagnostics.Annotations.NotNull] System.Windows.Forms.IDataObject dataObject)
        {
            if (dataObject == null)
                throw new ArgumentNullException(nameof(dataObject));

            _formsDataObj = dataObject;
        }

        internal DataObjectAdapter([Diagnostics.Annotations.NotNull] System.Windows.IDataObject dataObject)
        {
            if (dataObject == null)
                throw new ArgumentNullException(nameof(dataObject));

            _wpfDataObj = dataObject;
        }

        internal bool GetDataPresent(string stringFormat)
        {
            if (string.IsNullOrEmpty(stringFormat))
                return false;

            // When the Forms object is set, its bool answer is final and the WPF object is never
            // asked.
            return _formsDataObj?.GetDataPresent(stringFormat) ?? _wpfDataObj.GetDataPresent(stringFormat);
        }

        internal object GetData(string stringFormat)
        {
            if (string.IsNullOrEmpty(stringFormat))
                return null;

            var data = _formsDataObj?.GetData(stringFormat);
            if (data != null)
                return data;

            return _wpfDataObj?.GetData(stringFormat);
        }
    }
}
