/*
 * Keeps the editor's document state (selection, caret, layout settings and input limits) on top of
 * a CharsManager, which holds the characters and paragraphs, and a PropertyManager, which holds
 * the indexes of run and paragraph styles. Text edits go through EditChars and the two
 * ReplaceSelection methods. Each one filters and truncates the input, raises DocumentChanging,
 * replaces the characters and then their properties, and finally raises DocumentChanged. A handler
 * added in the constructor then moves the caret, and the caret's OffsetChanged handler reloads the
 * current paragraph and run properties. Style edits go through SetRunProperty,
 * SetParagraphProperty or SetDocument, and each is wrapped in StyleChanging and StyleChanged. Most
 * public operations first test CurrentFeature, often by their own method name, and return without
 * doing anything when that feature is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Core;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Linq;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Extensions;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils;
using Linq;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 文档管理器
    /// </summary>
    public class DocumentManager : MarshalByRefObject, IDocumentOperator
    {
        /// <summary>
        /// Starts as an empty selection at the default caret offset. After that it changes only
        /// through the Selection setter, which raises SelectionChanged on a real change.
        /// </summary>
        private ISelection selection = new Selection(CaretOffset.Default, CaretOffset.Default);

        private VerticalAlignment textVerticalAlignment;

        private SizeToContent sizeToContent;

        private ArrangingType arrangingType;

        /// <summary>
        /// Empty means no regex filter. When it is non-empty, CheckAcceptingChars tests the input
        /// against this pattern and ignores AcceptingInputType.
        /// </summary>
        private string acceptingTypeRegexString = string.Empty;

        /// <summary>
        /// Every CanExecute overload and the Selection setter read this feature set, so removing a
        /// feature turns the matching operation into a silent no-op.
        /// </summary>
        private Feature currentFeature = Features.FullFeature;

        /// <summary>
        /// Stays null until a provider is assigned; until then the UndoRedo getter falls back to
        /// TextContext.UndoRedo.
        /// </summary>
        private IUndoRedoProvider undoRedo;

        /// <summary>
        /// Limit on the total character count, applied through CalcValidInputLength. With the
        /// default int.MaxValue, input is cut only in the most extreme cases.
        /// </summary>
        private int maxLength = int.MaxValue;

        private double editorWidth;

        private double editorHeight;

        private readonly CharsManager charsManager;

        private readonly PropertyManager propertyManager;

        internal CharsManager CharsManager => this.charsManager;

        internal PropertyManager PropertyManager => this.propertyManager;

        internal string AcceptingTypeRegexString
        {
            get => this.acceptingTypeRegexString;
            set => this.acceptingTypeRegexString = value;
        }

        internal IndentType DefaultIndentType { get; set; }

        internal ISelection Selection
        {
            get => this.selection;
            set
            {
                // The assignment is ignored when the new value equals the current one, when the
                // old and new selections are both empty, or when CurrentFeature lacks
                // SelectReadOnlyFeature. Only a real change stores the value and raises
                // SelectionChanged with the old and new selection.
                if (Equals(this.selection, value) || this.selection.IsEmpty && value.IsEmpty || !this.CurrentFeature.HasFeature(Features.SelectReadOnlyFeature)) return;
                var oldValue = this.selection;
                this.selection = value ?? throw new ArgumentNullException(nameof(value));
                this.SelectionChanged?.Invoke(this, new ValueChangeEventArgs<ISelection>(oldValue, this.selection));
            }
        }

        internal Feature CurrentFeature
        {
            get => this.currentFeature;
            set => this.currentFeature = value;
        }

        internal double EditorWidth
        {
            get => this.editorWidth;
            set
            {
                // The field is always updated, but EditorSizeChanged fires only when the width
                // moves by more than 1e-05. For example, 100 to 100.000001 is stored without an
                // event, while 100 to 101 raises the event with sizes (100, h) and (101, h).
                var old = this.editorWidth;
                this.editorWidth = value;
                if (Math.Abs(old - this.editorWidth) > 1e-05)
                {
                    this.EditorSizeChanged?.Invoke(this, new ValueChangeEventArgs<Size>(new Size(old, this.EditorHeight), new Size(this.editorWidth, this.EditorHeight)));
                }
            }
        }

        internal double EditorHeight
        {
            get => this.editorHeight;
            set
            {
                // Same rule as EditorWidth. The event carries the unchanged width together with
                // the old and new height.
                var old = this.editorHeight;
                this.editorHeight = value;
                if (Math.Abs(old - this.editorHeight) > 1e-05)
                {
                    this.EditorSizeChanged?.Invoke(this, new ValueChangeEventArgs<Size>(new Size(this.EditorWidth, old), new Size(this.EditorWidth, this.editorHeight)));
                }
            }
        }

        internal int MaxLength
        {
            get => this.maxLength;
            set => this.maxLength = value;
        }

        internal VerticalAlignment TextVerticalAlignment
        {
            get => this.textVerticalAlignment;
            set
            {
                // Returning on an equal value means TextVerticalAlignmentChanged fires only when
                // the alignment really changes, including when SetDocument assigns it.
                if (this.textVerticalAlignment == value)
                {
                    return;
                }

                var old = this.textVerticalAlignment;
                this.textVerticalAlignment = value;
                this.TextVerticalAlignmentChanged?.Invoke(this, new ValueChangeEventArgs<VerticalAlignment>(old, this.textVerticalAlignment));
            }
        }

        internal ArrangingType ArrangingType
        {
            get => this.arrangingType;
            set
            {
                // Returning on an equal value keeps ArrangingTypeChanged from firing when
                // SetTextArrangingType or the format painter assigns the current type again.
                if (this.arrangingType == value)
                {
                    return;
                }

                var old = this.arrangingType;
                this.arrangingType = value;
                this.ArrangingTypeChanged?.Invoke(this, new ValueChangeEventArgs<ArrangingType>(old, this.arrangingType));
            }
        }

        /// <summary>
        /// The two handlers added in the constructor set this to true at the start of every
        /// character change and every style change.
        /// </summary>
        internal bool IsDocumentBuilding { get; set; }

        internal bool IsEditable { get; set; } = true;

        /// <summary>
        /// The constructor subscribes to OffsetChanged on the instance created here. A CaretInfo
        /// assigned later through this setter is not subscribed, so its moves do not reload the
        /// current properties.
        /// </summary>
        internal CaretInfo CaretInfo { get; set; } = new CaretInfo();

        internal bool SelectionContainsEmptyLine { get; set; } = true;

        internal SizeToContent SizeToContent
        {
            get => this.sizeToContent;
            set
            {
                if (this.sizeToContent == value)
                {
                    return;
                }

                var old = this.sizeToContent;
                this.sizeToContent = value;
                this.SizeToContentChanged?.Invoke(this, new ValueChangeEventArgs<SizeToContent>(old, this.sizeToContent));
            }
        }

        internal AcceptingInputTypes AcceptingInputType { get; set; } = AcceptingInputTypes.All;

        internal bool IsExtCharEditSupported { get; set; }

        /// <summary>
        /// When false, InsertOperation discards operations instead of passing them to UndoRedo.
        /// </summary>
        internal bool IsUndoRedoEnabled { get; set; } = true;

        internal PasteType DefaultPasteType { get; set; } = PasteType.RichText;

        internal IUndoRedoProvider UndoRedo
        {
            // Uses the provider assigned to this manager if there is one, otherwise the shared
            // TextContext.UndoRedo.
            get => this.undoRedo ?? TextContext.UndoRedo;
            set => this.undoRedo = value;
        }

        internal double MaxWidth { get; set; } = double.NaN;

        internal double MinWidth { get; set; } = double.NaN;

        internal double MaxHeight { get; set; } = double.NaN;

        internal double MinHeight { get; set; } = double.NaN;

        #region events

        internal event ValueChangedEventHandler<SizeToContent> SizeToContentChanged;

        internal event ValueChangedEventHandler<ISelection> SelectionChanged;

        /// <summary>
        /// 文档字符改变事件
        /// </summary>
        internal event EventHandler<CharChangeEventArgs> DocumentChanging;

        /// <summary>
        /// In this class it is raised only by ReplaceSelectionWithRichTextProperty, after the
        /// characters have been replaced and before their properties are.
        /// </summary>
        internal event EventHandler DocumentSizeChanging;

        /// <summary>
        /// The constructor subscribes DocumentManager_OnDocumentChanged before anyone else can, so
        /// the caret has already moved when handlers added later run.
        /// </summary>
        internal event EventHandler<CharChangeEventArgs> DocumentChanged;

        internal event EventHandler<StyleChangeEventArgs> StyleChanging;

        internal event EventHandler<StyleChangeEventArgs> StyleChanged;

        internal event ValueChangedEventHandler<ArrangingType> ArrangingTypeChanged;

        internal event ValueChangedEventHandler<VerticalAlignment> TextVerticalAlignmentChanged;

        internal event ValueChangedEventHandler<Size> EditorSizeChanged;

        /// <summary>
        /// These raisers let other types fire the events, because C# allows only the declaring
        /// class to invoke an event directly.
        /// </summary>
        internal void OnDocumentChanging(CharChangeEventArgs textChangeArgs) =>
            this.DocumentChanging?.Invoke(this, textChangeArgs);

        internal void OnDocumentChanged(CharChangeEventArgs textChangeArgs) =>
            this.DocumentChanged?.Invoke(this, textChangeArgs);

        internal void OnStyleChanging(StyleChangeEventArgs styleChangeEventArgs) =>
            this.StyleChanging?.Invoke(this, styleChangeEventArgs);

        internal void OnStyleChanged(StyleChangeEventArgs styleChangeEventArgs) =>
            this.StyleChanged?.Invoke(this, styleChangeEventArgs);

        #endregion

        /// <summary>
        /// DocumentManager 构造函数
        /// </summary>
        /// <param name="charsManager">字符管理器</param>
        /// <param name="propertyManager">样式管理器</param>
        public DocumentManager(CharsManager charsManager, PropertyManager propertyManager)
        {
            this.charsManager = charsManager;
            this.propertyManager = propertyManager;
            // Any character change reported by CharsManager clears the selection through
            // CharsChanged.
            CharsManager.CharsChanged += this.CharsChanged;
            this.DocumentChanged += this.DocumentManager_OnDocumentChanged;
            // This works because the CaretInfo property initializer has already run before the
            // constructor body. Later caret moves then update the current paragraph and run
            // properties.
            CaretInfo.OffsetChanged += this.CaretInfoOnOffsetChanged;

            var documentUndoRedoInsertProvider = new DocumentOperatorUndoRedoService(this);

            // ReSharper disable once UnusedVariable
            {
                // 变动前更改 IsDocumentBuilding 为 true 让正在 updating 的 Document 知道正在有一次样式的变动
                void DelegateAssistStyleChanging(object sender, StyleChangeEventArgs args)
                {
                    this.IsDocumentBuilding = true;
                }

                StyleChanging += DelegateAssistStyleChanging;
            }
            // ReSharper disable once UnusedVariable
            {
                // 变动前更改 IsDocumentBuilding 为 true 让正在 updating 的 Document 知道正在有一次字符的变动
                // ReSharper disable once RedundantLambdaParameterType
                void DelegateAssistDocumentChanging(object sender, CharChangeEventArgs args)
                {
                    this.IsDocumentBuilding = true;
                }

                DocumentChanging += DelegateAssistDocumentChanging;
            }
        }

        /// <summary>
        /// 当发生字符变化事件时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DocumentManager_OnDocumentChanged(object sender, CharChangeEventArgs e)
        {
            // CharsManager works out the caret position that follows the change described by e.
            // Assigning it raises OffsetChanged, which reloads the current properties for that
            // position.
            CaretInfo.CurrentCaretOffset = CharsManager.GetNewCaretOffset(e);
        }

        private void CaretInfoOnOffsetChanged(object sender, ValueChangeEventArgs<CaretOffset> e)
        {
            // Finds the paragraph that holds the new caret. ParagraphNumber is treated as
            // one-based, so subtracting one gives the index used by GetParagraphProperty.
            var paragraphNode = CharsManager.ParagraphTree.GetParagraphNodeByCaretOffset(e.NewValue);
            PropertyManager.SetCurrentProperty(PropertyManager.GetParagraphProperty(paragraphNode.ParagraphNumber - 1));
            // This must come after the paragraph assignment, because the line-start branch reads
            // CurrentParagraphProperty. At a line start the paragraph's default run style is used;
            // anywhere else, the style of the character at the caret offset is used. Both are
            // cloned, so in-place edits of the current property, such as ChangePropertyByIndexes
            // makes, do not reach the stored style.
            if (e.NewValue.IsAtLineStart) PropertyManager.SetCurrentProperty(PropertyManager.CurrentParagraphProperty.DefaultRunProperty.Clone());
            else PropertyManager.SetCurrentProperty(PropertyManager.GetRunProperty((DocumentOffset)e.NewValue.Offset).Clone());
        }

        #region IEdit接口

        /// <summary>
        /// 编辑一个字符
        /// </summary>
        /// <param name="charString">字符</param>
        internal void EditChar(string charString)
        {
            // Turns the string into char objects and passes them to EditChars, which inserts them
            // at the caret or over the selection.
            var charObjects = TextUtilities.GetCharsFromText(charString);
            EditChars(charObjects);
        }

        /// <summary>
        /// 根据给出的Segment更改一个字符
        /// </summary>
        /// <param name="segment">将要替换的位置段</param>
        /// <param name="charString">字符</param>
        internal void EditChar(ISegment segment, string charString)
        {
            var charObjects = TextUtilities.GetCharsFromText(charString);
            EditChars(segment, charObjects);
        }


        internal void EditChar(ICharObject charObject)
        {
            EditChars(new List<ICharObject>() { charObject });
        }

        internal void EditChars(List<ICharObject> charObjects)
        {
            // An empty selection becomes a zero-length segment one past the caret offset, so the
            // chars are inserted there; for example, caret Offset 4 gives start 5 and length 0. A
            // non-empty selection is replaced by the new chars.
            this.EditChars(this.Selection.IsEmpty ? new SimpleSegment((this.CaretInfo.CurrentCaretOffset.Offset + 1), 0) : this.Selection.ToSegment(), charObjects);
        }

        internal void EditChar(ISegment segment, ICharObject charObject)
        {
            EditChars(segment, new List<ICharObject>() { charObject });
        }

        public virtual void EditChars(ISegment segment, List<ICharObject> charObjects)
        {
            // CanExecute takes the caller's name, so this needs a feature named EditChars. Without
            // it the input is only logged and dropped.
            if (!this.CanExecute())
            {
                TextTracer.Debug("因为没有开启 EditChars 功能，所以文本不接收输入", "文本输入");
                return;
            }

            // The chars go through PreHandleNewLine first, so filtering, rotation and truncation
            // all work on its result.
            var charObjects2 = TextHelperInner.PreHandleNewLine(charObjects);

            // If the filter rejects the text, the whole input is dropped; nothing is partly
            // inserted.
            if (!CheckAcceptingChars(charObjects2))
            {
                return;
            }

            // Extensional chars need IsExtCharEditSupported. Without it the call throws before any
            // event is raised or any char changes.
            if (!this.IsExtCharEditSupported && charObjects2.OfType<ExtensionalChar>().Any())
            {
                throw new NotSupportedException("edit extensional char must set IsExtCharEditSupported to true");
            }

            // Rotation runs before truncation, so chars that MaxLength cuts off below are resized
            // as well.
            UpdateExtensionalCharsSize(charObjects2);

            var validInputLength = CalcValidInputLength(segment);
            // Example: MaxLength 10, 8 chars in the document and a 2-char segment give room for 10
            // - 6 = 4. Five new chars are then cut to the first four, and three would be kept
            // whole.
            var validChars = (validInputLength > charObjects2.Count) ? charObjects2 : charObjects2.Take(validInputLength).ToList();
            // The replaced chars are read before Replace, so the event args carry the old text.
            // The same args object goes to both DocumentChanging and DocumentChanged.
            var changeEventArgs = new CharChangeEventArgs(segment.StartOffset, CharsManager.GetChars(segment.StartOffset, segment.Length), validChars);

            OnDocumentChanging(changeEventArgs);

            CharsManager.Replace(segment, validChars);
            // Each inserted char gets the current run property. Passing validChars.Count keeps the
            // property list the same length as the chars just inserted.
            this.PropertyManager.ReplaceWithCurrentProperty(segment, validChars.Count);

            // This triggers the constructor's handler, which sets the caret to the offset
            // CharsManager computes for this change.
            OnDocumentChanged(changeEventArgs);
        }

        /// <summary>
        /// In any layout other than horizontal, swaps width and height of each extensional char
        /// flagged IsNeedRotationUnderVertical. A second call on the same objects swaps them back
        /// to their original size.
        /// </summary>
        private void UpdateExtensionalCharsSize(IEnumerable<ICharObject> charObjects)
        {
            if (this.ArrangingType != ArrangingType.Horizontal)
            {
                foreach (var enumerateCharObjects in charObjects)
                {
                    if (enumerateCharObjects is ExtensionalChar tempExtensionalChar && tempExtensionalChar.IsNeedRotationUnderVertical)
                    {
                        tempExtensionalChar.Size = new Size(tempExtensionalChar.Size.Height, tempExtensionalChar.Size.Width);
                    }
                }
            }
        }

        internal void ReplaceSelectionWithCharAndAllProperty(ISegment segment, List<ICharObject> chars, List<int> newLinePropIndexes, List<int> newRunPropIndexes)
        {
            // This path does not check CanExecute, IsExtCharEditSupported or rotation; it only
            // filters and truncates.
            if (!CheckAcceptingChars(chars))
            {
                return;
            }
            
            var validInputLength = CalcValidInputLength(segment);
            var validChars = (validInputLength > chars.Count) ? chars : chars.Take(validInputLength).ToList();

            var changeEventArgs = new CharChangeEventArgs(segment.StartOffset, CharsManager.GetChars(segment.StartOffset, segment.Length), validChars);

            OnDocumentChanging(changeEventArgs);

            // Unlike EditChars, no properties are derived from the current style here; the caller
            // supplies complete index lists.
            CharsManager.Replace(segment, validChars);

            // Callers must pass one run index for each character of the whole resulting document
            // and one paragraph index for each resulting paragraph. The counts are compared with
            // the document after Replace, not with the length of chars.
            if (CharsManager.CharCount != newRunPropIndexes.Count) throw new InvalidOperationException("the count of newRunPropIndexes must equal to the length of new Text");
            if (CharsManager.ParagraphTree.ParagraphCount != newLinePropIndexes.Count) throw new InvalidOperationException("the count of newLinePropIndexes must equal to the count of new Text's lines");
            // Both index lists are copied, so later changes to the caller's lists do not affect
            // the document.
            PropertyManager.ParagraphProperties = new List<int>(newLinePropIndexes);
            PropertyManager.RunProperties = new List<int>(newRunPropIndexes);

            OnDocumentChanged(changeEventArgs);
        }

        internal void ReplaceSelectionWithRichTextProperty(ISegment segment, RichTextProperty richTextProperty)
        {
            if (!CheckAcceptingChars(richTextProperty.CharObjects))
            {
                return;
            }
            // The same width and height swap as UpdateExtensionalCharsSize, applied to the
            // rich-text chars before truncation.
            foreach (var tempCharObject in richTextProperty.CharObjects)
            {
                if ((tempCharObject as ExtensionalChar)?.IsNeedRotationUnderVertical == true && this.ArrangingType != ArrangingType.Horizontal)
                {
                    var extensionalChar = (ExtensionalChar)tempCharObject;
                    extensionalChar.Size = new Size(extensionalChar.Size.Height, extensionalChar.Size.Width);
                }
            }
            var validInputLength = CalcValidInputLength(segment);
            var validChars = (validInputLength > richTextProperty.CharObjects.Count) ? richTextProperty.CharObjects : richTextProperty.CharObjects.Take(validInputLength).ToList();
            // richTextProperty is changed in place, so the caller's object ends up holding only
            // the kept chars and properties.
            if (validChars.Count < richTextProperty.CharObjects.Count)
            {
                // Truncated under MaxLength: keep one run property per kept character and one
                // paragraph property per kept paragraph, counted as PropertyManager counts them.
                richTextProperty.RunProperties = richTextProperty.RunProperties.Take(validChars.Count).ToList();
                // The paragraph count is the number of pieces left after splitting the kept text
                // on CRLF. For example, kept text "ab\r\ncd\r\n" splits into three pieces, so
                // three paragraph properties are kept.
                richTextProperty.ParagraphProperties = richTextProperty.ParagraphProperties.Take(string.Concat(validChars.Select(x => x.ToText())).Split(new[] { "\r\n" }, StringSplitOptions.None).Length).ToList();
                richTextProperty.CharObjects = validChars;
            }


            // Built from the truncated chars and from the old chars read before the replacement.
            var charChangeEventArgs = new CharChangeEventArgs(segment.StartOffset, this.CharsManager.GetChars(segment.StartOffset, segment.Length), validChars);
            OnDocumentChanging(charChangeEventArgs);
            CharsManager.Replace(segment, validChars);

            // Raised at the point where the characters are already replaced but their properties
            // are not.
            this.DocumentSizeChanging?.Invoke(this, EventArgs.Empty);

            // Properties come from the possibly truncated richTextProperty, not from the current
            // property as they do in EditChars.
            PropertyManager.ReplaceWithRichTextProperty(segment, richTextProperty);

            OnDocumentChanged(charChangeEventArgs);
        }

        internal void InsertOperation(IOperation operation)
        {
            // With undo/redo disabled, operations are discarded here and never reach UndoRedo.
            if (!this.IsUndoRedoEnabled) return;
            // 统一把 Operation 交给 UndoRedo 统一处理
            UndoRedo.Insert(operation);
        }

        #endregion IEdit接口

        #region selection 方法

        internal void SelectAll()
        {
            var selection = TextSelectHelper.SelectAll(this);
            this.Selection = selection;
            var newOffset = selection.BehindOffset;
            // The caret moves to the end of the new selection even when the Selection setter
            // ignored the value because SelectReadOnlyFeature is missing.
            this.CaretInfo.CurrentCaretOffset = newOffset;
        }

        /// <summary>
        /// 清空选中
        /// </summary>
        internal void ClearSelection()
        {
            TextTracer.Debug("清空文本选择内容", "文本选择");
            // Because this goes through the setter, SelectionChanged fires only when a non-empty
            // selection is being cleared.
            this.Selection = new Selection(CaretOffset.Default, CaretOffset.Default);
        }

        /// <summary>
        /// Lists one document offset per selected char, starting one past FrontOffset. For example,
        /// Front offset 2 and length 3 give 3, 4 and 5.
        /// </summary>
        internal List<int> GetSelectionRunIndexes()
        {
            var indexes = new List<int>();
            for (var i = 0; i < this.Selection.Length; i++)
            {
                indexes.Add(this.Selection.FrontOffset.Offset + i + 1);
            }

            return indexes;
        }

        internal List<int> GetSelectionParagraphIndexes()
        {
            var indexes = new List<int>();
            // An empty selection collects no paragraphs at all, not even the paragraph that holds
            // the caret.
            if (this.Selection.Length == 0)
            {
                return indexes;
            }

            foreach (var paragraphNode in this.CharsManager.ParagraphTree)
            {
                // Only the position right after FrontOffset is tested; the paragraph's FrontOffset
                // is inclusive and its end is exclusive. For example, Front offset 9 tests
                // position 10, which matches a paragraph at 8 with length 5 because 8 <= 10 < 13.
                if (paragraphNode.FrontOffset <= this.Selection.FrontOffset.Offset + 1 &&
                    (this.Selection.FrontOffset.Offset + 1) < paragraphNode.FrontOffset + paragraphNode.Length)
                {
                    indexes.Add(paragraphNode.ParagraphNumber - 1);
                }
            }

            return indexes;
        }

        /// <summary>
        /// Both scans check every offset up to the document edge and do not stop at the first
        /// mismatch, so the result can hold offsets from separate runs. The order is documentOffset
        /// first, then leftward matches in descending order, then rightward matches in ascending
        /// order. For example, offset 5 with matches at 2, 3 and 7 yields 5, 3, 2, 7.
        /// </summary>
        internal IEnumerable<int> GetSamePropertyAroundIndexes(int documentOffset, Func<RunProperty, bool> runPropertyEquals)
        {
            var tempOffsetList = new List<int> { documentOffset }; //查找和光标所在样式一致的区域需要包含 documentOffset 位置
            for (var i = documentOffset - 1; i >= 0; i--) //从documentOffset往左
            {
                var tempProperty = PropertyManager.GetRunProperty((DocumentOffset)i);
                if (runPropertyEquals(tempProperty))
                {
                    tempOffsetList.Add(i);
                }
            }

            for (var i = documentOffset + 1; i < CharsManager.CharCount; i++) //从documentOffset往右
            {
                var tempProperty = PropertyManager.GetRunProperty((DocumentOffset)i);
                if (runPropertyEquals(tempProperty))
                {
                    tempOffsetList.Add(i);
                }
            }

            return tempOffsetList;
        }

        /// <summary>
        /// Applies the swap to every char in the document. Calling it again without a change of
        /// layout swaps those sizes back.
        /// </summary>
        internal void UpdateExtensionalCharsSize()
        {
            UpdateExtensionalCharsSize(CharsManager.Chars);
        }

        /// <summary>
        /// A lazy iterator from FrontOffset up to, but not including, BehindOffset. With
        /// ignoreContinuousSameProperty, only back-to-back repeats of the same instance are
        /// skipped, so A, A, B, A yields A, B, A. A zero-length segment yields nothing.
        /// </summary>
        internal IEnumerable<RunProperty> GetRunPropertiesBySegment(ISegment segment, bool ignoreContinuousSameProperty = true)
        {
            RunProperty existProperty = null;

            for (var i = segment.FrontOffset; i < segment.BehindOffset; i++)
            {
                var tempProperty = PropertyManager.GetRunProperty((DocumentOffset)i);
                if (ignoreContinuousSameProperty)
                {
                    if (ReferenceEquals(existProperty, tempProperty)) continue;
                    existProperty = tempProperty;
                }
                yield return tempProperty;
            }
        }

        /// <summary>
        /// 属性设置 segment 边界计算方法，SetRunProperty 的 segment 参数边界不是 selection 边界
        /// </summary>
        /// <returns>ISegment</returns>
        internal ISegment GetPropertySetSegment()
        {
            ISegment propertySetSegment;
            // A non-editable editor always styles the whole document. Otherwise the selection is
            // used, or, when nothing is selected, a zero-length segment at the caret offset
            // clamped to at least 0.
            if (!IsEditable)
            {
                propertySetSegment = new SimpleSegment(0, CharsManager.CharCount);
            }
            else
            {
                propertySetSegment = Selection.IsEmpty
                    ? new SimpleSegment(Math.Max(CaretInfo.CurrentCaretOffset.Offset, 0), 0)
                    : Selection.ToSegment();
            }

            return propertySetSegment;
        }

        internal ISegment GetParagraphSelectedSegment()
        {
            ISegment propertySetSegment;
            if (!IsEditable)
            {
                // Paragraph changes always cover whole paragraphs. Without editing, that is the
                // whole document; with an empty selection, the paragraph holding the caret.
                propertySetSegment = new SimpleSegment(0, CharsManager.CharCount);
            }
            else if (Selection.IsEmpty)
            {
                var paragraphNode = CharsManager.ParagraphTree.GetParagraphNodeByCaretOffset(CaretInfo.CurrentCaretOffset);
                propertySetSegment = new SimpleSegment(paragraphNode.StartOffset, paragraphNode.Length);
            }
            else
            {
                // The first selected char sits at FrontOffset + 1 and the last at BehindOffset, so
                // the segment runs from the start of the first one's paragraph to the end of the
                // last one's paragraph.
                var startNode = CharsManager.ParagraphTree.GetParagraphNodeByDocumentOffset((DocumentOffset)(Selection.FrontOffset.Offset + 1));
                var endNode = CharsManager.ParagraphTree.GetParagraphNodeByDocumentOffset((DocumentOffset)Selection.BehindOffset.Offset);

                propertySetSegment = new SimpleSegment(startNode.StartOffset, endNode.EndOffset - startNode.StartOffset);
            }

            return propertySetSegment;
        }

        #endregion selection方法

        #region 文档样式更改方法

        internal void SetRunProperty(Action<RunProperty> action, PropertyType property)
        {
            // The segment is the one GetPropertySetSegment picks: the selection, the caret
            // position or the whole document.
            var segment = GetPropertySetSegment();
            SetRunProperty(action, segment, property);
        }

        [PublicAPI]
        public void SetRunProperty(Action<RunProperty> action, ISegment segment)
        {
            // PropertyType.All is passed, so StyleAdapter and the style events see the change as
            // affecting every property.
            SetRunProperty(action, segment, PropertyType.All);
        }

        /// <summary>
        /// Obsolete with error set to true, so any call to it fails to compile; its only purpose is
        /// to point callers to SetRunProperty.
        /// </summary>
        [Obsolete("此方法的存在只是为了告诉你，正确的方式是调用 SetRunProperty 方法", true)]
        public void ChangeRunProperty(Action<RunProperty> action, ISegment segment)
        {
            SetRunProperty(action, segment);
        }

        /// <summary>
        /// 更改文档段内容的样式，会自制适应泰文样式
        /// </summary>
        /// <param name="segment">要设置属性样式的 Segment</param>
        /// <param name="property">需要设置的属性</param>
        /// <param name="action">设置样式的动作，参数指定对应要设置样式的 RunProperty</param>
        internal void SetRunProperty(Action<RunProperty> action, ISegment segment, PropertyType property)
        {
            // Raised before any change, which sets IsDocumentBuilding through the constructor's
            // handler.
            this.OnStyleChanging(new StyleChangeEventArgs(segment, property));

            // Paragraphs touched by the segment also get the action applied to their default run
            // property, which CaretInfoOnOffsetChanged uses as the current style at a line start.
            // Each paragraph property is cloned, edited and turned back into an index, so the
            // shared entry is never modified.
            foreach (var index in TextHelperInner.GetParagraphIndexBySegment(this.charsManager, segment, false))
            {
                var paragraphProperty = this.PropertyManager.GetParagraphProperty(index).Clone();

                action(paragraphProperty.DefaultRunProperty);

                var finalParagraphPropIndex = this.PropertyManager.GetParagraphPropertyIndex(paragraphProperty);
                this.PropertyManager.ParagraphProperties[index] = finalParagraphPropIndex;
            }

            // The current paragraph property is updated too, so its default run style follows the
            // change.
            var tempLineProperty = this.PropertyManager.CurrentParagraphProperty.Clone();
            action(tempLineProperty.DefaultRunProperty);
            this.PropertyManager.SetCurrentProperty(tempLineProperty);

            // 正确的 Segment
            var tempSegments = GetSameMogolianSegments(segment);
            // The segment is widened to whole ligature runs touching its first or last char. For
            // example, if offsets 2 to 6 form one run, a segment from 4 of length 2 becomes
            // offsets 2 through 6.
            tempSegments.Add(segment);
            var realSegment = TextHelperInner.Union(tempSegments);

            for (var documentOffset = realSegment.StartOffset; documentOffset < realSegment.EndOffset; documentOffset++)
            {
                var offset = (DocumentOffset)documentOffset;
                var oldProperty = this.PropertyManager.GetRunProperty(offset); // 保留当前样式
                // Each offset gets an edited clone; the stored property is never mutated, because
                // the same instance can be shared by other offsets.
                var runProperty = oldProperty.Clone();
                action(runProperty);

                // Extensional chars are passed the old and new property through StyleAdapter.
                if (this.CharsManager.GetCharAt((int)offset) is ExtensionalChar extensionalChar)
                {
                    var propertyChangedArgs = new PropertyChangedArgs(property, oldProperty, runProperty);
                    TextEditorExtManager.StyleAdapter(extensionalChar, propertyChangedArgs, this.ArrangingType);

                    // When the change gives a hyperlink to an extensional char that had none, or
                    // when the property is EffectsArgs, the new run property is not stored, so
                    // that char keeps its old style entry.
                    if (oldProperty.Hyperlink == null && runProperty.Hyperlink != null || property == PropertyType.EffectsArgs)
                    {
                        continue;
                    }
                }

                this.PropertyManager.SetRunProperty(offset, runProperty);
            }

            // 修改当前样式
            var currentRunProperty = this.PropertyManager.CurrentRunProperty.Clone();
            // The current run property is replaced with an edited clone after the loop.
            action(currentRunProperty);
            this.PropertyManager.SetCurrentProperty(currentRunProperty);

            // The events carry the caller's segment, not the ligature-widened one.
            this.OnStyleChanged(new StyleChangeEventArgs(segment, property));
        }

        internal void SetParagraphProperty(Action<ParagraphProperty> action, PropertyType property)
        {
            // Uses GetParagraphSelectedSegment, so the change covers whole paragraphs and not just
            // the selected chars.
            var segment = GetParagraphSelectedSegment();
            SetParagraphProperty(action, segment, property);
        }

        internal void SetDocument(Action action, PropertyType property)
        {
            // Document-wide changes are wrapped in style events over the whole document. The
            // action usually sets manager state such as ArrangingType or TextVerticalAlignment,
            // whose own change events fire inside that wrapper.
            var segment = new SimpleSegment(0, CharsManager.CharCount);
            this.OnStyleChanging(new StyleChangeEventArgs(segment, property));
            action();
            this.OnStyleChanged(new StyleChangeEventArgs(segment, property));
        }

        /// <summary>
        /// Unlike SetRunProperty, this edits in place every stored run property, every paragraph's
        /// default run property and both current properties, with no cloning and no style events.
        /// It then marks GeometryPool dirty from 0 to CharCount.
        /// </summary>
        internal void ChangeProperty(Action<RunProperty> propAction)
        {
            PropertyManager.RunPropDic.Values.ForEach(propAction);
            PropertyManager.ParagraphPropDic.Values.ForEach(x => propAction(x.DefaultRunProperty));
            propAction(PropertyManager.CurrentRunProperty);
            propAction(PropertyManager.CurrentParagraphProperty.DefaultRunProperty);
            CharsManager.GeometryPool.SetDirty(0, CharsManager.CharCount);
        }

        /// <summary>
        /// Edits every paragraph property and the current one in place. No geometry is marked dirty
        /// and no events are raised.
        /// </summary>
        internal void ChangeProperty(Action<ParagraphProperty> propAction)
        {
            PropertyManager.ParagraphPropDic.Values.ForEach(propAction);
            propAction(PropertyManager.CurrentParagraphProperty);
        }

        /// <summary>
        /// Each index gets an edited clone stored back, and only that char is marked dirty in
        /// GeometryPool. Extensional chars then receive StyleAdapter with PropertyType.All.
        /// </summary>
        internal void ChangePropertyByIndexes(IEnumerable<int> indexes, Action<RunProperty> propAction)
        {
            foreach (var index in indexes)
            {
                var offset = (DocumentOffset)index;
                var oldProperty = PropertyManager.GetRunProperty(offset); // 保留当前样式
                var runProperty = oldProperty.Clone();
                propAction(runProperty);
                PropertyManager.SetRunProperty(offset, runProperty);
                CharsManager.GeometryPool.SetDirty(index, 1); //脏标记

                if (this.CharsManager.GetCharAt(index) is ExtensionalChar extensionalChar)
                {
                    var propertyChangedArgs = new PropertyChangedArgs(PropertyType.All, oldProperty, runProperty);
                    TextEditorExtManager.StyleAdapter(extensionalChar, propertyChangedArgs, this.ArrangingType);
                }
            }

            // After the loop, the current run property and the current paragraph's default run
            // property are edited in place, not cloned.
            propAction(PropertyManager.CurrentRunProperty);
            propAction(PropertyManager.CurrentParagraphProperty.DefaultRunProperty);
        }

        internal void ChangePropertyByIndexes(IEnumerable<int> indexes, Action<ParagraphProperty> propAction)
        {
            foreach (var index in indexes)
            {
                var paragraphProperty = PropertyManager.GetParagraphProperty(index).Clone();
                propAction(paragraphProperty);
                // The edited clone is mapped to an index through GetParagraphPropertyIndex, and
                // that index is stored for the paragraph.
                var finalIndex = PropertyManager.GetParagraphPropertyIndex(paragraphProperty);
                PropertyManager.ParagraphProperties[index] = finalIndex;
            }

            propAction(PropertyManager.CurrentParagraphProperty);
        }

        /// <summary>
        /// 分词语言使用特殊字形解决文本外观连读能力，将同一个词组选出来
        /// </summary>
        /// <param name="segment">要修改样式的字符段</param>
        /// <returns></returns>
        internal List<ISegment> GetSameMogolianSegments(ISegment segment)
        {
            var tempSegments = new List<ISegment>();
            if (segment.Length == 0) return tempSegments; //当前样式Segment，如果没有选择文本

            // Only the first and last chars are checked, because the chars between them are
            // already inside the segment. At most two runs are returned, and both can be the same
            // run.
            if (CharsManager.GetCharAt(segment.FrontOffset) is TextChar beginChar && TextUtilities.IsLigature(beginChar.ToText()))
            {
                tempSegments.Add(GetSameMogolianSegment(segment.FrontOffset));
            }

            if (CharsManager.GetCharAt(segment.BehindOffset - 1) is TextChar endChar && TextUtilities.IsLigature(endChar.ToText()))
            {
                tempSegments.Add(GetSameMogolianSegment(segment.BehindOffset - 1));
            }

            return tempSegments;
        }

        /// <summary>
        /// 把同一个相连的分词语言选取出来集中处理
        /// </summary>
        /// <param name="documentOffset"></param>
        /// <returns></returns>
        internal ISegment GetSameMogolianSegment(int documentOffset)
        {
            // documentOffset itself is added without a check; both callers have already tested it
            // as a ligature char.
            var tempOffsetList = new List<int> { documentOffset };

            for (var i = documentOffset + 1; i < CharsManager.CharCount; i++) //从documentOffset往右
            {
                if (!(CharsManager.GetCharAt(i) is TextChar charObj) || !TextUtilities.IsLigature(charObj.ToText()))
                    break;
                tempOffsetList.Add(i);
            }

            for (var i = documentOffset - 1; i >= 0; i--) //从documentOffset往左
            {
                if (!(CharsManager.GetCharAt(i) is TextChar charObj) || !TextUtilities.IsLigature(charObj.ToText()))
                    break;
                tempOffsetList.Add(i);
            }

            // The scans stop at the first char that is not a ligature, so the offsets are
            // contiguous and Min with Count gives the exact run. For example, ligatures at 4 to 7
            // and offset 5 collect 5, 6, 7, 4, giving start 4 and length 4.
            return new SimpleSegment(tempOffsetList.Min(), tempOffsetList.Count);
        }

        #endregion

        /// <summary>
        /// Every character change clears the selection, so no selection survives an edit.
        /// </summary>
        private void CharsChanged(CharChangeEventArgs e)
        {
            ClearSelection();
        }

        internal void SetParagraphProperty(Action<ParagraphProperty> action, ISegment segment, PropertyType property)
        {
            this.OnStyleChanging(new StyleChangeEventArgs(segment, property));

            // GetParagraphIndexBySegment gets true here and false in SetRunProperty. Each
            // paragraph property is cloned, edited and stored back as an index.
            foreach (var index in TextHelperInner.GetParagraphIndexBySegment(this.charsManager, segment, true))
            {
                var paragraphProperty = this.PropertyManager.GetParagraphProperty(index).Clone();

                action(paragraphProperty);

                var finalParagraphPropIndex = this.PropertyManager.GetParagraphPropertyIndex(paragraphProperty);
                this.PropertyManager.ParagraphProperties[index] = finalParagraphPropIndex;
            }

            // The current paragraph property also receives the action.
            var tempLineProperty = this.PropertyManager.CurrentParagraphProperty.Clone();
            action(tempLineProperty);
            this.PropertyManager.SetCurrentProperty(tempLineProperty);

            this.OnStyleChanged(new StyleChangeEventArgs(segment, property));
        }

        /// <summary>
        /// 计算尚且可以输入的字符数，以 MaxLength 为基准，去掉本次输入靠替换 segment 而删除的字符剩下的字符数 = 可以输入的字符数
        /// </summary>
        /// <param name="segment"></param>
        /// <returns></returns>
        private int CalcValidInputLength(ISegment segment)
        {
            // Example: MaxLength 10, CharCount 8 and a 2-char segment give 10 - (8 - 2) = 4. The
            // result can be zero or negative, and Take then keeps no chars.
            return MaxLength - (CharsManager.CharCount - segment.Length);
        }

        private bool CheckAcceptingChars(List<ICharObject> charObjects)
        {
            // With no regex and AcceptingInputTypes.All, every input is accepted without building
            // the text.
            if (string.IsNullOrEmpty(AcceptingTypeRegexString) && AcceptingInputType == AcceptingInputTypes.All)
            {
                return true;
            }

            var sb = new StringBuilder();
            foreach (var charObject in charObjects)
            {
                if (charObject is TextChar textChar)
                {
                    sb.Append(textChar.ToText());
                }
                else
                {
                    // Each char object that is not a TextChar adds one fixed replacement
                    // character, so that object is still represented when the text is tested.
                    sb.Append('�');
                }
            }

            var text = sb.ToString();
            // A non-empty regex takes precedence; AcceptingInputType is tested only when no regex
            // is set.
            if (string.IsNullOrEmpty(AcceptingTypeRegexString))
            {
                return TextUtilities.IsValidInputByAcceptingInputType(AcceptingInputType, text);
            }

            return TextUtilities.IsValidInputByRegexString(AcceptingTypeRegexString, text);
        }

        /// <summary>
        /// CallerMemberName fills in the name of the calling method, so, for example, MoveCaret
        /// checks a feature named MoveCaret.
        /// </summary>
        private bool CanExecute([System.Runtime.CompilerServices.CallerMemberName]string methodName = "")
        {
            return this.CurrentFeature.HasFeature(methodName);
        }

        private bool CanExecute(SingleFeature feature)
        {
            return this.CurrentFeature.HasFeature(feature);
        }

        private bool CanExecute(IFeature feature)
        {
            if (this.CurrentFeature.HasFeature(feature)) return true;
            return false;
        }

        #region IDocumentOperator

        public virtual void MoveCaret(CaretOffset newOffset)
        {
            if (!this.CanExecute()) return;
            // The selection is cleared first. Setting the caret then raises OffsetChanged, which
            // reloads the current properties.
            ClearSelection();
            this.CaretInfo.CurrentCaretOffset = newOffset;
        }

        public virtual void Select(ISelection selection)
        {
            if (!this.CanExecute()) return;
            this.Selection = selection;
            // The caret goes to the selection's EndOffset even when the Selection setter ignored
            // the value.
            this.CaretInfo.CurrentCaretOffset = selection.EndOffset;
        }

        public virtual void SetFontSize(double fontSize)
        {
            SetFontSize(fontSize, GetPropertySetSegment());
        }

        public virtual bool SetFontSize(double fontSize, ISegment segment)
        {
            // Returns false only when the SetFontSize feature is missing. The one-argument
            // overload discards this result.
            if (!this.CanExecute()) return false;
            SetRunProperty(p => p.FontSize = fontSize, segment, PropertyType.FontSize);
            return true;
        }

        /// <summary>
        /// Obsolete with error set to true, so calls do not compile. The body does nothing.
        /// </summary>
        [Obsolete("为了有更好的字体回退策略，请使用 SetFontName 替代。", true)]
        public virtual void SetFontFamily(FontFamily fontFamily)
        {
        }

        public virtual void SetFontName(FontName fontName)
        {
            SetFontName(fontName, GetPropertySetSegment());
        }

        /// <summary>
        /// Obsolete with error set to true. It changes nothing and always returns false.
        /// </summary>
        [Obsolete("为了有更好的字体回退策略，请使用 SetFontName 替代。", true)]
        public virtual bool SetFontFamily(FontFamily fontFamily, ISegment segment)
        {
            return false;
        }

        public virtual bool SetFontName(FontName fontName, ISegment segment)
        {
            if (!this.CanExecute()) return false;
            SetRunProperty(p => p.FontName = fontName, segment, PropertyType.FontName);
            return true;
        }

        public virtual void SetForeground(Brush foreground)
        {
            SetForeground(foreground, GetPropertySetSegment());
        }

        public virtual bool SetForeground(Brush foreground, ISegment segment)
        {
            if (!this.CanExecute()) return false;
            SetRunProperty(p =>
            {
                // When a run carries a fill effect, the brush goes into that effect and Foreground
                // stays as it was. A frozen brush is shared; an unfrozen brush is cloned per run
                // property.
                var fillEffectArgs = p.EffectsArgs.OfType<FillEffectArgs>().OneOrDefault();
                if (fillEffectArgs != null)
                {
                    fillEffectArgs.FillBrush = foreground.IsFrozen ? foreground : foreground.Clone();
                    return;
                }

                p.Foreground = foreground;
            }, segment, PropertyType.Foreground);
            return true;
        }

        public virtual void IncreaseFontSize()
        {
            if (!this.CanExecute()) return;
            // Adds one to each char's own size, so mixed sizes stay mixed; for example, 12 and 20
            // become 13 and 21.
            SetRunProperty(p => p.FontSize = p.FontSize + 1, PropertyType.FontSize);
        }

        public virtual void DecreaseFontSize()
        {
            if (!this.CanExecute()) return;
            SetRunProperty(p => p.FontSize = p.FontSize - 1, PropertyType.FontSize);
        }

        public virtual void SetParagraphSpaceBefore(double value)
        {
            if (!this.CanExecute()) return;
            // These paragraph spacing setters work on whole paragraphs through
            // GetParagraphSelectedSegment.
            SetParagraphProperty(p => p.ParagraphBefore = value, PropertyType.ParagraphBefore);
        }

        public virtual void SetParagraphSpaceAfter(double value)
        {
            if (!this.CanExecute()) return;
            SetParagraphProperty(p => p.ParagraphAfter = value, PropertyType.ParagraphAfter);
        }

        public virtual void SetDirection(FlowDirection value)
        {
            if (!this.CanExecute()) return;
            SetParagraphProperty(p => p.Direction = value, PropertyType.Direction);
        }

        public virtual void SetTextArrangingType(ArrangingType arrangingType)
        {
            if (!this.CanExecute()) return;
            // Sets ArrangingType inside SetDocument, so the style events cover the whole document
            // and ArrangingTypeChanged fires only on a real change.
            SetDocument(() => this.ArrangingType = arrangingType, PropertyType.ArrangingType);
        }

        public virtual void ToggleTextEffects(EffectArgsCollection effectArgs)
        {
            if (!this.CanExecute(Features.SetTextEffectsReadOnlyFeature)) return;
            var segment = GetPropertySetSegment();
            var runProperties = GetRunPropertiesBySegment(segment, true).ToList();
            // If every distinct run style in the segment already has exactly these effects, the
            // call clears them by applying an empty collection.
            if (runProperties.Any() && runProperties.All(prop => Converter.AreEquals(prop.EffectsArgs, effectArgs)))
            {
                effectArgs = new EffectArgsCollection();
            }

            // A zero-length segment yields no run properties, so the current run property decides
            // between setting and clearing.
            if (!runProperties.Any() && Converter.AreEquals(this.PropertyManager.CurrentRunProperty.EffectsArgs, effectArgs))
            {
                effectArgs = new EffectArgsCollection();
            }

            // PropertyType.EffectsArgs makes SetRunProperty skip storing new run properties for
            // extensional chars.
            SetRunProperty(p => p.EffectsArgs = effectArgs, PropertyType.EffectsArgs);
        }

        [Obsolete("请使用 ToggleTextEffects 代替，这个方法说的是设置特效，实际逻辑是开启或关闭特效")]
        public virtual void SetTextEffects(EffectArgsCollection effectArgs)
        {
            ToggleTextEffects(effectArgs);
        }

        [Obsolete("此方法因为不能知道参数应该传入什么值，请使用 ToggleUnderline() 代替，如需要直接设置特殊装饰请使用 SetUnderline 方法直接代替")]
        public virtual void ToggleUnderline(TextDecorationCollection textDecoration)
        {
            SetUnderline(textDecoration);
        }

        public virtual void ToggleUnderline()
        {
            var segment = GetPropertySetSegment();
            // Uses the same segment as the other setters: the selection, the caret position or the
            // whole document.
            ToggleSegmentUnderline(segment);
        }

        public virtual void ToggleUnderline(ISelection selection)
        {
            // An explicit empty selection does nothing; it does not fall back to the caret
            // position.
            if (selection.IsEmpty) return;
            ToggleSegmentUnderline(selection.ToSegment());
        }

        private void ToggleSegmentUnderline(ISegment segment)
        {
            if (!this.CanExecute(Features.ToggleUnderlineReadOnlyFeature)) return;
            // The decoration instance comes from InnerTextContext.Underline, and
            // ToggleTextDecoration compares entries to it with Converter.AreEquals.
            var underline = InnerTextContext.Underline;
            ToggleTextDecoration(segment, underline);
        }

        public virtual void SetUnderline(TextDecorationCollection textDecoration)
        {
            if (!this.CanExecute(Features.ToggleUnderlineReadOnlyFeature)) return;
            // Replaces the whole decoration collection, so strikethrough and any other decorations
            // on those chars are lost.
            SetRunProperty(p => p.TextDecoration = textDecoration, PropertyType.TextDecoration);
        }

        [Obsolete("请使用 ToggleStrikethrough 代替。本方法只是让你知道删除线应该叫 Strikethrough 而不是 DeleteLine 而已")]
        public void ToggleDeleteLine(ISelection selection = null)
        {
            ToggleStrikethrough(selection);
        }

        public void ToggleStrikethrough(ISelection selection = null)
        {
            // A null selection uses GetPropertySetSegment, while an empty selection does nothing.
            if (selection?.IsEmpty == true) return;
            var segment = selection != null ? selection.ToSegment() : GetPropertySetSegment();
            ToggleStrikethrough(segment);
        }

        public void ToggleStrikethrough(ISegment segment)
        {
            if (!this.CanExecute(Features.ToggleStrikethrough)) return;
            var strikethrough = InnerTextContext.Strikethrough;
            ToggleTextDecoration(segment, strikethrough);
        }

        private void ToggleTextDecoration(ISegment segment, TextDecoration textDecoration)
        {
            var runProperties = GetRunPropertiesBySegment(segment, true);
            // The AllAny test over the distinct run styles runs once, before any change, and
            // decides whether the decoration is removed from every char or added to every char
            // that lacks it.
            var shouldRemoveTextDecoration = runProperties.AllAny(property => Converter.Contains(property.TextDecoration, textDecoration));
            SetRunProperty(property =>
            {
                if (shouldRemoveTextDecoration)
                {
                    if (Converter.Contains(property.TextDecoration, textDecoration))
                    {
                        // A new collection is built on each change, so the existing
                        // TextDecorationCollection is never mutated.
                        property.TextDecoration = new TextDecorationCollection(property.TextDecoration.Where(t => !Converter.AreEquals(t, textDecoration)));
                    }
                }
                else if (!Converter.Contains(property.TextDecoration, textDecoration))
                {
                    // Only chars that lack the decoration get it appended, so no char ends up with
                    // it twice.
                    property.TextDecoration = new TextDecorationCollection(property.TextDecoration.Concat(new[] { textDecoration }));
                }
            }, segment, PropertyType.TextDecoration);
        }

        [Obsolete("此方法名是开启或关闭文本加粗，实际作用是设置文本加粗，实现和命名不同，请使用 SetFontWeight 替换")]
        public virtual void ToggleBold(FontWeight fontWeight)
        {
            SetFontWeight(fontWeight);
        }

        public void SetFontWeight(FontWeight fontWeight)
        {
            // Sets the weight directly; no toggling is done here.
            if (!this.CurrentFeature.HasFeature(Features.ToggleBoldReadOnlyFeature)) return;
            SetRunProperty(p => p.FontWeight = fontWeight, PropertyType.FontWeight);
        }

        [Obsolete("此方法名是开启或关闭文本斜体但实际作为是设置字体样式，实现和命名不同，请使用 SetFontStyle 代替")]
        public virtual void ToggleItalic(FontStyle fontStyle)
        {
            SetFontStyle(fontStyle);
        }

        public void SetFontStyle(FontStyle fontStyle)
        {
            if (!this.CurrentFeature.HasFeature(Features.ToggleItalicReadOnlyFeature)) return;
            SetRunProperty(p => p.FontStyle = fontStyle, PropertyType.FontStyle);
        }

        [Obsolete("此方法名是开启或关闭文本的下标，但实际上是设置文本的上标和下标在相同的方法，实现和命名不同，请使用 SetFontVariants 代替")]
        public virtual void ToggleSubscript(FontVariants fontVariants)
        {
            SetFontVariants(fontVariants);
        }

        [Obsolete("此方法名是开启或关闭文本的上标，但实际上是设置文本的上标和下标在相同的方法，实现和命名不同，请使用 SetFontVariants 代替")]
        public virtual void ToggleSuperscript(FontVariants fontVariants)
        {
            SetFontVariants(fontVariants);
        }

        public void SetFontVariants(FontVariants fontVariants)
        {
            // Superscript and subscript are checked against different features; any other value is
            // applied without a feature check.
            if (fontVariants == FontVariants.Superscript)
            {
                if (!this.CurrentFeature.HasFeature(Features.SetFontSuperscriptReadOnlyFeature)) return;
            }
            else if (fontVariants == FontVariants.Subscript)
            {
                // The subscript check builds a one-entry Feature named ToggleSubscript instead of
                // using a predefined constant.
                if (!this.CurrentFeature.HasFeature(new Feature { "ToggleSubscript" })) return;
            }

            SetRunProperty(p => p.FontVariants = fontVariants, PropertyType.FontVariants);
        }

        public virtual void ApplyFormatPainter(TextEditorProperty formatTextEditorProperty)
        {
            if (!this.CanExecute()) return;
            // The run, paragraph and document changes are grouped in one UndoRedo transaction,
            // which is committed only after all of them run.
            using (var transaction = UndoRedo.BeginTransaction())
            {
                SetRunProperty(x =>
                {
                    if (x == null) throw new ArgumentNullException(nameof(x));
                    x.SetRunProperty(formatTextEditorProperty.RunProperty);
                }, PropertyType.RunProperty);

                // Paragraph settings are copied only when the painter holds a paragraph property;
                // run settings are always copied.
                if (formatTextEditorProperty.ParagraphProperty != null)
                {
                    SetParagraphProperty(x =>
                    {
                        if (x == null) throw new ArgumentNullException(nameof(x));
                        x.SetParagraphProperty(formatTextEditorProperty.ParagraphProperty);
                    }, PropertyType.ParagraphProperty);
                }

                // SetDocument runs only when at least one of the two document values is present,
                // and each value is assigned only if it has one.
                if (formatTextEditorProperty.TextVerticalAlignment.HasValue || formatTextEditorProperty.ArrangingType.HasValue)
                {
                    SetDocument(() =>
                    {
                        if (formatTextEditorProperty.TextVerticalAlignment.HasValue)
                        {
                            this.TextVerticalAlignment = formatTextEditorProperty.TextVerticalAlignment.Value;
                        }

                        if (formatTextEditorProperty.ArrangingType.HasValue)
                        {
                            this.ArrangingType = formatTextEditorProperty.ArrangingType.Value;
                        }
                    }, PropertyType.DocumentProperty);
                }

                transaction.Commit();
            }
        }

        public virtual void SetMarker(MarkerStyle markerStyle)
        {
            if (!this.CanExecute()) return;
            SetParagraphProperty(p =>
            {
                // The clone keeps the property as it was before the marker changed, so
                // HandlerMarginLeftAndIndent can adjust margin and indent from the old values.
                var oldProperty = p.Clone();
                p.MarkerProperty = MarkerFactory.GetMarkerProperty(p.DefaultRunProperty, markerStyle);
                TextHelperInner.HandlerMarginLeftAndIndent(p, oldProperty);
            }, PropertyType.MarkerStyle);
        }

        public virtual void SetLineSpace(double lineSpace)
        {
            if (!this.CanExecute()) return;
            SetParagraphProperty(p =>
            {
                p.LineSpacing = lineSpace;
                // FixedLineSpacing is set to NaN together with the new LineSpacing.
                p.FixedLineSpacing = double.NaN;
            }, PropertyType.LineSpacing);
        }

        public virtual void DecreaseIndentation()
        {
            if (!this.CanExecute()) return;
            SetParagraphProperty(p =>
            {
                var oldIndentLevel = p.IndentLevel;
                p.IndentLevel--;
                // MarginLeft moves by 33.6 (24 × 1.4) for each level IndentLevel actually changes,
                // so going from level 2 to 1 subtracts 33.6. If IndentLevel does not change, the
                // margin stays the same.
                p.MarginLeft -= 24d * (oldIndentLevel - p.IndentLevel) * 1.4;
            }, PropertyType.MarginLeft);
        }

        public virtual void IncreaseIndentation()
        {
            if (!this.CanExecute()) return;
            SetParagraphProperty(p =>
            {
                var oldIndentLevel = p.IndentLevel;
                p.IndentLevel++;
                // Adds 33.6 (24 × 1.4) for each level gained; for example, level 0 to 1 adds 33.6.
                p.MarginLeft += 24d * (p.IndentLevel - oldIndentLevel) * 1.4;
            }, PropertyType.MarginLeft);
        }

        public virtual void AlignLeft()
        {
            if (!this.CanExecute()) return;
            // Horizontal alignment is set per paragraph through SetParagraphProperty.
            SetParagraphProperty(p => p.TextAlignment = TextAlignment.Left, PropertyType.TextAlignment);
        }

        public virtual void AlignCenter()
        {
            if (!this.CanExecute()) return;
            SetParagraphProperty(p => p.TextAlignment = TextAlignment.Center, PropertyType.TextAlignment);
        }

        public virtual void AlignRight()
        {
            if (!this.CanExecute()) return;
            SetParagraphProperty(p => p.TextAlignment = TextAlignment.Right, PropertyType.TextAlignment);
        }

        public virtual void AlignJustify()
        {
            if (!this.CanExecute()) return;
            SetParagraphProperty(p => p.TextAlignment = TextAlignment.Justify, PropertyType.TextAlignment);
        }

        public virtual void AlignTop()
        {
            if (!this.CanExecute()) return;
            // Vertical alignment is set for the whole document, not per paragraph.
            SetDocument(() => this.TextVerticalAlignment = VerticalAlignment.Top, PropertyType.TextVerticalAlignment);
        }

        public virtual void AlignVerticalCenter()
        {
            if (!this.CanExecute()) return;
            SetDocument(() => this.TextVerticalAlignment = VerticalAlignment.Center, PropertyType.TextVerticalAlignment);
        }

        public virtual void AlignBottom()
        {
            if (!this.CanExecute()) return;
            SetDocument(() => this.TextVerticalAlignment = VerticalAlignment.Bottom, PropertyType.TextVerticalAlignment);
        }

        public virtual void Reset()
        {
            if (!this.CanExecute()) return;
            SetRunProperty(x =>
            {
                if (x == null) throw new ArgumentNullException(nameof(x));
                // Each char's run property is overwritten with PropertyManager.DefaultRunProperty
                // through SetRunProperty.
                x.SetRunProperty(this.PropertyManager.DefaultRunProperty);
            }, PropertyType.RunProperty);
        }

        public virtual void ChangeHyperlink(string hyperlink)
        {
            if (!this.CanExecute()) return;
            if (this.Selection.IsEmpty)
            {
                if (hyperlink == null)
                {
                    // With no selection and a null link, the hyperlink around the caret is found
                    // through HyperlinkHelper. If there is none, nothing happens.
                    var hyperlinkIndexes = HyperlinkHelper.GetHyperlinkIndexesByCaretOffset(this, this.CaretInfo.CurrentCaretOffset);
                    if (hyperlinkIndexes.Count == 0) return;
                    // The segment starts at the first returned index and is as long as the number
                    // of indexes.
                    SetRunProperty(p => p.Hyperlink = null, new SimpleSegment(hyperlinkIndexes.First(), hyperlinkIndexes.Count), PropertyType.Hyperlink);
                    return;
                }

                // With no selection and a link given, only the single char at the caret offset
                // receives the link.
                SetRunProperty(p => p.Hyperlink = hyperlink, new SimpleSegment(this.CaretInfo.CurrentCaretOffset.Offset, 1), PropertyType.Hyperlink);
                return;
            }

            // With a selection, the link is set or cleared across the segment from
            // GetPropertySetSegment.
            SetRunProperty(p => p.Hyperlink = hyperlink, PropertyType.Hyperlink);
        }

        #endregion
    }
}
