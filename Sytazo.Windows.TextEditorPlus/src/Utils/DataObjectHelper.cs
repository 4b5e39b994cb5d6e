/*
 * Moves editor content to and from clipboard data objects. Copying turns the selected paragraphs
 * into a RichTextSaveInfo string stored under InnerTextFormat, together with the owning editor and
 * a plain-text copy. Reading wraps a Forms or WPF data object in DataObjectAdapter. For rich data
 * it runs a fixed chain of format filters that share one DataObjectContext. For plain text it
 * checks the inner format, RTF, Unicode text and text, in that order. Image helpers turn image
 * file paths into image characters sized to the run's character height, and write clipboard
 * bitmaps out as PNG files in the temp folder.
 */
using Sytazo.Storage.Standard;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Windows.Media.Imaging;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Editing;
using Sytazo.Windows.TextEditorPlus.Extensions;
using Sytazo.Windows.TextEditorPlus.Extensions.SupportedExtChars;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils.Paste;
using IDataObject = System.Windows.Forms.IDataObject;
using Path = System.IO.Path;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    ///     富文本数据解析
    /// </summary>
    public static class DataObjectHelper
    {
        /// <summary>
        ///     富文本中嵌入的 Text 类型
        /// </summary>
        public const string InnerTextFormat = "SYTAZOWindowsTextEditor";

        /// <summary>
        ///     Creates the data object from selection.
        /// </summary>
        /// <param name="textArea">The text area.</param>
        /// <returns>System.Windows.DataObject.</returns>
        public static System.Windows.DataObject CreateDataObjectFromSelection(this TextArea textArea)
        {
            var dataObj = new System.Windows.DataObject();
            var segment = textArea.DocumentManager.Selection.ToSegment();
            // Indices of the paragraphs the selection touches; the node lookup below adds one to
            // each index, while GetParagraphSaveInfo takes the index unchanged.
            var paragraphNumbers = TextHelperInner.GetParagraphIndexBySegment(textArea.DocumentManager.CharsManager, segment, true);
            var paragraphList = new List<ParagraphSaveInfo>();

            // Holds the selection start as a document offset, but only until the first paragraph
            // turns it into a paragraph-relative offset.
            var frontOffset = segment.FrontOffset;

            foreach (var paragraphNumber in paragraphNumbers)
            {
                var paragraphNode = textArea.DocumentManager.CharsManager.ParagraphTree
                    .GetParagraphNodeByNumber(paragraphNumber + 1);
                // Only the first paragraph starts mid-way and only the last ends mid-way. Example:
                // selection 15..40, first paragraph starting at 10 gives front 5, last paragraph
                // starting at 30 gives behind 10, and middle paragraphs run from 0 to their
                // TotalLength. A one-paragraph selection gets both cuts.
                frontOffset = paragraphNumber == paragraphNumbers.First() ? frontOffset - paragraphNode.StartOffset : 0;
                var behindOffset = paragraphNumber == paragraphNumbers.Last() ? segment.BehindOffset - paragraphNode.StartOffset : paragraphNode.TotalLength;
                var paragraphSaveInfo =
                    TextHelperInner.GetParagraphSaveInfo(textArea.DocumentManager, paragraphNumber, frontOffset, behindOffset);
                paragraphList.Add(paragraphSaveInfo);
            }

            var richInfo = new RichTextSaveInfo
            {
                ArrangingType = textArea.DocumentManager.ArrangingType,
                SizeToContent = textArea.DocumentManager.SizeToContent,
                VerticalTextAlignment = textArea.DocumentManager.TextVerticalAlignment,
                Paragraphs = paragraphList
            };

            // Runs before Deparse, so the stored string is built only after this hook has seen
            // richInfo.
            textArea.OnBeforCopy(richInfo);
            var richInfoStr = TextContext.StorageParser.Deparse(richInfo);
            // Stored as a string under the editor's own format name; DigPlainData reads it back
            // through StorageParser.Parse.
            dataObj.SetData(InnerTextFormat, richInfoStr);

            // ThumbNail 有预览需求
            dataObj.SetData("source", textArea.VisualAncestor<TextEditor>());

            // 添加纯文本
            SetPlainText(dataObj, textArea);

            return dataObj;
        }

        private static void SetPlainText(System.Windows.DataObject dataObject, TextArea textArea)
        {
            var selection = textArea.DocumentManager.Selection;
            // Plain text is read straight from the character store over the selection range,
            // starting one past the front offset. It is not rebuilt from the saved paragraphs.
            var text = textArea.DocumentManager.CharsManager.GetText(selection.FrontOffset.Offset + 1, selection.Length);
            dataObject.SetData(DataFormats.Text, text);
        }

        /// <summary>
        ///     富文本数据解析
        /// </summary>
        /// <param name="dataObject">剪贴板数据</param>
        /// <param name="isExtCharSupported">是否支持处理外部元素对象(例如 Bitmap)</param>
        /// <param name="extCharRunProperty">使用的文本样式</param>
        /// <returns>富文本属性</returns>
        public static RichTextProperty DigRichData(IDataObject dataObject, bool isExtCharSupported,
            RunProperty extCharRunProperty)
        {
            // The adapter constructor throws ArgumentNullException for a null data object, so both
            // public overloads fail before DigRichDataInner's own check.
            return DigRichDataInner(new DataObjectAdapter(dataObject), isExtCharSupported, extCharRunProperty);
        }

        /// <summary>
        ///     富文本数据解析
        /// </summary>
        /// <param name="dataObject">剪贴板数据</param>
        /// <param name="isExtCharSupported">是否支持处理外部元素对象(例如 Bitmap)</param>
        /// <param name="extCharRunProperty">使用的文本样式</param>
        /// <returns>富文本属性</returns>
        public static RichTextProperty DigRichData(System.Windows.IDataObject dataObject,
            bool isExtCharSupported, RunProperty extCharRunProperty)
        {
            return DigRichDataInner(new DataObjectAdapter(dataObject), isExtCharSupported, extCharRunProperty);
        }

        internal static RichTextProperty DigRichDataInner(DataObjectAdapter dataObject,
            bool isExtCharSupported, RunProperty extCharRunProperty)
        {
            if (dataObject == null) throw new ArgumentNullException(nameof(dataObject));

            var helpData = new RichTextProperty();
            try
            {
                var context = new DataObjectContext(dataObject);
                // Order sets priority: the first filter whose Handle returns true wins. The
                // editor's own format is preferred over HTML, HTML over RTF, and RTF over plain
                // text.
                var strategies = new DigRichDataFilter[]
                {
                    new InnerTextFormatDigRichDataFilter(),
                    new HtmlDigRichDataFilter(),
                    new RtfDigRichDataFilter(),
                    new PlainTextDigRichDataFilter()
                };
                foreach (var filter in strategies)
                {
                    var handled = filter.Handle(context);
                    if (handled)
                    {
                        // The result is whatever the handling filter left in the shared context,
                        // not helpData.
                        return context.RichTextProperty;
                    }
                }

                if (isExtCharSupported)
                {
                    return helpData;
                }
            }
            catch (OutOfMemoryException oex)
            {
                // Only OutOfMemoryException is caught; it is logged and an empty property is
                // returned. Any other exception reaches the caller.
                Log.Error(oex);
            }

            return helpData;
        }

        /// <summary>
        /// Builds one image character per usable path. A path is skipped when its lower-cased
        /// extension is not in ImageSupportedType or the file does not exist. If none qualify,
        /// CharObjects is an empty list.
        /// </summary>
        private static RichTextProperty HandleImageChar(RunProperty runProperty, List<string> imagePathList)
        {
            var helpData = new RichTextProperty();

            var charObjects = new List<ICharObject>();
            foreach (var imagePath in imagePathList)
            {
                var ext = Path.GetExtension(imagePath);
                if (ext == null || !InnerTextContext.ImageSupportedType.Contains(ext.ToLowerInvariant()) ||
                    !File.Exists(imagePath))
                {
                    continue;
                }

                // 处理图片超高限制
                var charSize = runProperty.GetTextCharSize();

                // Width comes from the image file for the run's character height, so every image
                // takes the same height as the text.
                var imageWidth = TextHelperInner.GetImageWidthWithExtractHeight(imagePath, charSize.Height);

                // Example: a character height of 20 gives Size (width, 20) and a LogicalCenter of
                // (0, 10).
                var imageCharSaveInfo = new ImageCharSaveInfo
                {
                    Source = new System.Uri(imagePath),
                    Size = new System.Windows.Size(imageWidth, charSize.Height),
                    LogicalCenter = new System.Windows.Point(0, charSize.Height / 2)
                };
                var imageChar = new ImageChar();
                imageChar.SetSaveInfo(imageCharSaveInfo);
                charObjects.Add(imageChar);
            }

            helpData.CharObjects = charObjects;
            return helpData;
        }

        private static string SaveBitmap(DataObjectAdapter dataObject, string format)
        {
            try
            {
                // A new GUID name on every call, so each save writes a separate PNG file in
                // TempFolder.
                var savePath = Path.Combine(TextContext.TempFolder, Guid.NewGuid() + ".png");
                var data = dataObject.GetData(format);
                // Both WPF BitmapSource and GDI+ Bitmap data are written as PNG; the WPF one is
                // converted first.
                if (data is System.Windows.Media.Imaging.BitmapSource bitmapSource)
                {
                    bitmapSource.ToBitmap()?.Save(savePath, System.Drawing.Imaging.ImageFormat.Png);
                }
                else if (data is System.Drawing.Bitmap bitmap)
                {
                    bitmap.Save(savePath, System.Drawing.Imaging.ImageFormat.Png);
                }

                return savePath;
            }
            catch (Exception e)
            {
                // Any failure while getting or saving the image is traced, and null is returned
                // instead of a path.
                TextTracer.Error(e, @"文本粘贴获取剪贴板图片");
            }

            return null;
        }

        /// <summary>
        /// Only the first format present is tried. If the inner-format string does not parse into a
        /// RichTextSaveInfo, the result stays empty and RTF or text formats are not used as a
        /// fallback.
        /// </summary>
        internal static string DigPlainData(DataObjectAdapter dataObject)
        {
            if (dataObject == null) throw new ArgumentNullException(nameof(dataObject));

            var text = string.Empty;
            try
            {
                if (dataObject.GetDataPresent(InnerTextFormat))
                {
                    var richString = dataObject.GetData(InnerTextFormat).ToString();
                    if (TextContext.StorageParser.Parse(richString) is RichTextSaveInfo documentInfo)
                    {
                        text = GetText(documentInfo);
                    }
                }
                else if (dataObject.GetDataPresent(DataFormats.Rtf))
                {
                    var data = dataObject.GetData(DataFormats.Rtf) as string;
                    if (data != null)
                    {
                        // Trailing content after the last brace is dropped before the RTF is
                        // parsed into a FlowDocument and flattened through RichTextSaveInfo.
                        data = EnSureRtfStringValid(data);
                        text = GetText(FlowDocumentConverter.ToRichTextInfo(FlowDocumentConverter.ToFlowDocument(data)));
                    }
                }
                else if (dataObject.GetDataPresent(DataFormats.UnicodeText))
                {
                    text = (string)dataObject.GetData(DataFormats.UnicodeText);
                }
                else if (dataObject.GetDataPresent(DataFormats.Text))
                {
                    text = (string)dataObject.GetData(DataFormats.Text);
                }

                return text;
            }
            catch (OutOfMemoryException)
            {
                // Returns whatever text held when memory ran out, normally the empty string. Other
                // exceptions propagate.
                return text;
            }
        }

        /// <summary>
        /// Example: "{\rtf1 x}tail" has its last brace at index 8, so Substring(0, 9) keeps "{\rtf1
        /// x}".
        /// </summary>
        private static string EnSureRtfStringValid(string rtfString)
        {
            var index = rtfString.LastIndexOf("}", StringComparison.Ordinal);
            // Cuts off everything after the last closing brace; a string with no brace, or
            // with one only at index 0, is left as is.
            return index <= 0 ? rtfString : rtfString.Substring(0, index + 1);
        }

        /// <summary>
        /// Joins the text of every run in every paragraph with no separator, so paragraph breaks
        /// show up only if the runs themselves contain them.
        /// </summary>
        private static string GetText(RichTextSaveInfo saveInfo)
        {
            var str = new StringBuilder();
            saveInfo.Paragraphs.ForEach(paragraph =>
            {
                paragraph.TextRuns.ForEach(run =>
                {
                    str.Append(run.Text);
                });
            });
            return str.ToString();
        }
    }
}
