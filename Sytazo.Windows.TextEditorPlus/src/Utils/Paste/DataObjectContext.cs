/*
 * Holds the clipboard data for one paste and hands out its string payloads by data format. Each
 * payload is read from the wrapped DataObjectAdapter on first request and then cached, so the
 * several paste filters reading the same format cost one lookup. Filters read Html, Rtf,
 * UnicodeText, Text or the custom format through the properties. The filter that succeeds writes
 * its result to RichTextProperty, the only settable state.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.TextEditorPlus.Document;
namespace Sytazo.Windows.TextEditorPlus.Utils.Paste
{
    class DataObjectContext
    {
        #region Fields
        private RichTextProperty _richTextProperty;
        private readonly DataObjectAdapter _dataObject;
        /// <summary>
        /// Cache of payload strings keyed by data format name. A format found absent is stored as
        /// null, so later reads of it also skip the adapter.
        /// </summary>
        private readonly Dictionary<string, string> _dataFormats = new Dictionary<string, string>();
        #endregion

        #region Properties
        public DataObjectContext(DataObjectAdapter dataObject)
        {
            this._dataObject = dataObject;
        }

        public RichTextProperty RichTextProperty
        {
            get { return this._richTextProperty; }
            set { this._richTextProperty = value; }
        }

        public DataObjectAdapter DataObject
        {
            get { return this._dataObject; }
        }

        public string Html
        {
            get { return this.TryGetString(DataFormats.Html); }
        }

        public string Rtf
        {
            get { return this.TryGetString(DataFormats.Rtf); }
        }

        /// <summary>
        /// Answers from the cache when the format was asked for before, even if the cached value is
        /// null. Otherwise it queries the adapter once, stores the result and returns it, with null
        /// standing for a format that GetDataPresent reports missing.
        /// </summary>
        private string TryGetString(string dataFormat)
        {
            if (this._dataFormats.ContainsKey(dataFormat))
            {
                return this._dataFormats[dataFormat];
            }
            else
            {
                DataObjectAdapter dataObject = this.DataObject;

                string dataString = null;

                if (dataObject.GetDataPresent(dataFormat))
                {
                    // The direct cast expects a string payload; any other object type makes the
                    // cast throw before the cache is written.
                    dataString = (string)dataObject.GetData(dataFormat);
                }

                this._dataFormats[dataFormat] = dataString;

                return dataString;
            }
        }

        public string UnicodeText
        {
            get { return this.TryGetString(DataFormats.UnicodeText); }
        }

        public string Text
        {
            get { return this.TryGetString(DataFormats.Text); }
        }

        public string SaveInfoString
        {
            // Custom format name whose string InnerTextFormatDigRichDataFilter parses as saved
            // editor content.
            get { return this.TryGetString("SYTAZOWindowsTextEditor"); }
        }
        #endregion
    }
}
