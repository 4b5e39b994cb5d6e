/*
 * Turns pointer input on a TextArea into caret moves, selections, text drag-and-drop, context
 * menus, cursor shapes and callbacks for interactive extensional characters. The constructor
 * connects down/move/up/hover callbacks and, when the drag feature is on, WPF drag events;
 * handlers check the current Feature before acting. A press on an IInputInteropExtensionalChar
 * captures it for that input Id, and later moves and the release for that Id go only to the char.
 * Other presses open a menu, run a double click, or run a single click that sets isDrag for a
 * later drag or release.
 */
namespace Sytazo.Windows.TextEditorPlus.Editing
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Sytazo.Windows.Input;
    using Sytazo.Windows.TextEditorPlus.Core.TextMenu;
    using Sytazo.Windows.TextEditorPlus.Document;
    using Sytazo.Windows.TextEditorPlus.Extensions;
    using Sytazo.Windows.TextEditorPlus.Extensions.ExtensionalCharInput;
    using Sytazo.Windows.TextEditorPlus.Layout;
    using Sytazo.Windows.TextEditorPlus.Utils;

    /// <summary>
    /// Handles the mouse events for a TextArea
    /// </summary>
    internal class MouseHandler
    {
        /// <summary>
        /// The text area whose document manager, render manager, caret and WPF events every handler
        /// works through.
        /// </summary>
        private readonly TextArea textArea;
        /// <summary>
        /// Records each press so that ClickCount can tell single clicks (odd count) from double
        /// clicks (even count), both here and in HandleDragSelect.
        /// </summary>
        private readonly InputGestureInfo gestureRecognizer;

        /// <summary>
        /// Set by a single click that lands inside the current selection, so the next move starts a
        /// text drag instead of a new selection. It is cleared by drag completion, by
        /// double-clicking a selectable extensional char, and by a captured left/middle release.
        /// </summary>
        private bool isDrag;

        /// <summary>
        /// Looked up once in the constructor with TryFindResource, so each of these styles may be
        /// null if the key is not found.
        /// </summary>
        private readonly Style textMenuItemStyle;
        private readonly Style textContextMenuStyle;
        private readonly Style textContextMenuSeparatorStyle;

        private const string DefaultMenuItemStyleKey = "Style.MenuItem.Default";
        private const string DefaultContextMenuStyleKey = "Style.ContextMenu.Default";

        #region CaptureCursor
        /// <summary>
        /// Both cursors load from embedded resources on first use only, and are then shared by
        /// every MouseHandler.
        /// </summary>
        private static readonly Lazy<Cursor> VerticalCursor = new Lazy<Cursor>(() => new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Sytazo.Windows.TextEditorPlus;component/Resources/Cursors/VerticalText.cur", UriKind.RelativeOrAbsolute)).Stream, true));
        private static readonly Lazy<Cursor> HorizontalCursor = new Lazy<Cursor>(() => new Cursor(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Sytazo.Windows.TextEditorPlus;component/Resources/Cursors/HorizontalText.cur", UriKind.RelativeOrAbsolute)).Stream, true));
        #endregion CaptureCursor

        internal MouseHandler(TextArea textArea)
        {
            this.textArea = textArea;
            this.gestureRecognizer = new InputGestureInfo();

            // The input source reports press, move and release as DeviceInputEventArgs with an Id.
            // That Id keys CapturedInputCharList, so separate pointers can each hold their own
            // char.
            DeviceInputSource deviceInputSource = new DeviceInputSource(this.textArea, false);

            deviceInputSource.Attach(
                TextArea_InputDown,
                TextArea_InputMove,
                TextArea_InputUp);

            deviceInputSource.InputHover += TextArea_InputHover;

            this.textArea.DocumentManager.CurrentFeature.OnFeatureChanged += TextArea_OnFeatureChanged;

            // The cursor shape depends on the text direction, so it is refreshed whenever the
            // arrangement changes, whatever features are on.
            this.textArea.DocumentManager.ArrangingTypeChanged += (object sender, Sytazo.ValueChangeEventArgs<ArrangingType> args) =>
            {
                this.UpdateCursor();
            };

            //CAE-8730+CAE-8738
            if (this.textArea.DocumentManager.CurrentFeature.HasFeature(Features.DragTextReadOnlyFeature))
            {
                // Drag events are hooked only if the feature is on at construction. A later
                // feature change does not add or remove them, which is why TextArea_OnDrop checks
                // the feature again.
                this.textArea.AllowDrop = true;
                this.textArea.DragOver += TextArea_OnDragOver;
                this.textArea.DragLeave += TextArea_OnDragLeave;
                this.textArea.Drop += TextArea_OnDrop;
            }

            // set cursor
            if (this.textArea.DocumentManager.CurrentFeature.HasFeature(Features.EditTextReadOnlyFeature))
            {
                // The text cursor is set here only when EditTextReadOnlyFeature is on;
                // TextArea_OnFeatureChanged keeps it in step afterwards.
                this.UpdateCursor();
            }
            this.textContextMenuStyle = this.textArea.TryFindResource(DefaultContextMenuStyleKey) as Style;
            this.textMenuItemStyle = this.textArea.TryFindResource(DefaultMenuItemStyleKey) as Style;
            this.textContextMenuSeparatorStyle = this.textArea.TryFindResource(MenuItem.SeparatorStyleKey) as Style;
        }

        #region Input Event

        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextArea_InputDown(object sender, DeviceInputEventArgs e)
        {
            // The event position is adjusted for the text area before it is mapped to a document
            // offset.
            Point correctPosition = TextHelperInner.CorrectPosition(e.OriginEventArgs, this.textArea);

            DocumentOffset documentOffset = this.GetDocumentOffset(correctPosition);

            //text不为空时，处理拓展字符
            if (this.TryGetExtensionalChar(documentOffset, out ExtensionalChar temp) &&
                temp is IInputInteropExtensionalChar extensionalChar)
            {

                // An entry left over from a press that never got its release is dropped first, so
                // the new press can capture afresh for this Id.
                if (this.CapturedInputCharList.TryGetValue(e.Id, out _))
                {
                    //先删除一次记录，保证时序能进来
                    this.CapturedInputCharList.Remove(e.Id);
                }

                var runBounds = this.textArea.RenderManager.GetRunBoundsByDocumentOffset(documentOffset);

                // A press on the leading edge of the char's run does not capture it. It falls
                // through to the normal click handling below, so the caret can still be placed
                // before the char.
                if (!this.IsDownPointCloseChar(e, runBounds))
                {
                    // Once captured, the char owns this Id until release. The context menu is
                    // removed so a right press does not also open it, the caret goes to the nearer
                    // side of the char, and the caret is hidden while the char handles input.
                    this.CapturedInputCharList[e.Id] = new CapturedInputChar(extensionalChar, documentOffset, runBounds);

                    this.CleanContextMenu();
                    extensionalChar.PointerDown(this.BuildTextEditorInputEventArgs(e, this.CapturedInputCharList[e.Id]));
                    this.SetCurrentCaretOffset(documentOffset, runBounds, correctPosition);
                    this.textArea.Caret.Hide();
                    return;
                }
            }

            // if it's right button then show context menu
            if (e.Button == DeviceButton.Right)
            {
                // A right press builds the context menu and stops here, so it never reaches the
                // gesture recognizer and does not count as a click.
                this.UpdateContextMenu();
                e.OriginEventArgs.Handled = true;
                return;
            }

            gestureRecognizer.RecordDown(correctPosition, e.Type);

            // temp may be null or an extensional char that is not interactive. The click handlers
            // use it only for its IsClickSelectionEnable flag.
            if (gestureRecognizer.ClickCount % 2 == 0)
            {
                this.HandleDoubleClick(e.OriginEventArgs, temp, documentOffset);
            }
            else if (gestureRecognizer.ClickCount % 2 == 1)
            {
                // A single click already handled by another component does not move the caret or
                // start selecting.
                if (e.OriginEventArgs.Handled) return;

                this.HandleSingleClick(e.OriginEventArgs, temp, documentOffset, correctPosition);
            }
        }

        /// <summary>
        /// True when the press is within one unit past, or anywhere before, the leading edge of the
        /// run: the left side in left-to-right layout, otherwise the top. For example, with
        /// runBounds.Left at 100, a press at X 100.8 gives 0.8, which counts as close; X 102 does
        /// not.
        /// </summary>
        private bool IsDownPointCloseChar(DeviceInputEventArgs e, Rect runBounds)
        {
            var pByChar = e.Position - runBounds.TopLeft;
            if (this.textArea.DocumentManager.ArrangingType == ArrangingType.LeftToRight_TopToBottom
                && pByChar.X <= 1)
            {
                return true;
            }
            else if (this.textArea.DocumentManager.ArrangingType != ArrangingType.LeftToRight_TopToBottom
                && pByChar.Y <= 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextArea_InputMove(object sender, DeviceInputEventArgs e)
        {
            // A captured char takes every move for its Id, and no selection or drag logic runs for
            // that pointer.
            if (this.CapturedInputCharList.TryGetValue(e.Id, out CapturedInputChar capturedChar))
            {
                var args = this.BuildTextEditorInputEventArgs(e, capturedChar);
                capturedChar.CaptureChar.PointerMove(args);
            }
            else
            {
                // Drag text for read only.
                if (this.isDrag && this.textArea.DocumentManager.CurrentFeature.HasFeature(Features.DragTextReadOnlyFeature))
                {
                    // DragDrop.DoDragDrop blocks until the drop ends, so one move runs the whole
                    // drag session.
                    this.HandleDragText();
                }
                else if (this.textArea.DocumentManager.CurrentFeature.HasFeature(Features.SelectReadOnlyFeature))
                {
                    // Without a text drag, moving with the button held grows a selection from its
                    // anchor to the pointer.
                    HandleDragSelect(e.OriginEventArgs);
                }
            }
        }

        /// <summary>
        /// 鼠标弹起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextArea_InputUp(object sender, DeviceInputEventArgs e)
        {
            // The release goes to the captured char and ends its capture. The normal release steps
            // below are skipped, so mouse capture and isDrag are left as they are.
            if (this.CapturedInputCharList.TryGetValue(e.Id, out CapturedInputChar capturedChar))
            {
                var args = this.BuildTextEditorInputEventArgs(e, capturedChar);
                capturedChar.CaptureChar.PointerUp(args);
                this.CapturedInputCharList.Remove(e.Id);
                return;
            }

            if (e.Button != DeviceButton.Right)
            {
                // Nothing is reset if the release was handled elsewhere or the area lost capture;
                // isDrag keeps its value until a later release or drag.
                if (e.OriginEventArgs.Handled || !this.textArea.IsMouseCaptured) return;

                // EditX CAE-8738+CAE-8730
                if (this.isDrag)
                {
                    // isDrag still set here means the press was inside the selection but no move
                    // started a drag. The release then acts as a plain click: the selection is
                    // dropped and the caret goes to the release point.
                    Point correctPosition = TextHelperInner.CorrectPosition(e.OriginEventArgs, this.textArea);
                    CaretOffset documentOffset = this.textArea.RenderManager.GetCaretOffsetByPosition(correctPosition);

                    this.textArea.DocumentManager.ClearSelection();
                    this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset = documentOffset;

                    this.textArea.Caret.Show();
                }

                // Capture was taken in HandleSingleClick. Releasing it ends a drag selection,
                // since later moves are no longer sent here once the pointer leaves the area.
                this.isDrag = false;
                this.textArea.ReleaseMouseCapture();
            }
        }

        private void TextArea_InputHover(object sender, Sytazo.Windows.Input.DeviceInputEventArgs e)
        {
            // The cursor only changes while no button capture is active: a hand over clickable
            // extensional chars, otherwise the direction-based text cursor.
            if (!this.textArea.IsMouseCaptured)
            {
                if (this.HandleHoverExtensionalChar(e)?.IsClickSelectionEnable == true)
                    this.textArea.Cursor = Cursors.Hand;
                else
                    this.UpdateCursor();
            }

            if (!this.textArea.IsMouseCaptured || e.OriginEventArgs.Handled) return;

            // While captured, hover events are marked handled so elements under the pointer do not
            // react mid-gesture.
            e.OriginEventArgs.Handled = true;
        }

        /// <summary>
        /// Tracks at most one hovered interactive char in CapturedHoverInputChar. The char stays
        /// current while the pointer is inside the bounds saved on entry, and gets PointerExited
        /// once it leaves them. With no current char, the one under the pointer is looked up. An
        /// interactive char gets PointerEntered on first entry and PointerHover on every event. The
        /// char found, interactive or not, is returned for the cursor choice.
        /// </summary>
        private ExtensionalChar HandleHoverExtensionalChar(DeviceInputEventArgs e)
        {
            Point correctPosition = TextHelperInner.CorrectPosition(e.OriginEventArgs, this.textArea);
            ExtensionalChar extensionalChar = null;

            if (this.CapturedHoverInputChar != null)
            {
                // The saved bounds are checked first, so the same char keeps the hover even where
                // a fresh position lookup could resolve to a neighbour.
                if (this.CapturedHoverInputChar.RenderBounds.Contains(e.Position))
                {
                    extensionalChar = (ExtensionalChar)this.CapturedHoverInputChar.CaptureChar;
                }
                else
                {
                    this.CapturedHoverInputChar.CaptureChar.PointerExited(new TextEditorPointerExitedEventArgs(this.CapturedHoverInputChar.CaptureChar, e, this.textArea));
                    this.CapturedHoverInputChar = null;
                }
            }

            DocumentOffset documentOffset = this.GetDocumentOffset(correctPosition);

            if (extensionalChar == null)
            {
                this.TryGetExtensionalChar(documentOffset, out extensionalChar);
            }

            if (extensionalChar is IInputInteropExtensionalChar extensionalCharInput)
            {
                // Hover arguments carry no render bounds, unlike the press/move/release arguments
                // built from a CapturedInputChar.
                var args = new TextEditorInputEventArgs(e,
                                                        this.textArea,
                                                        documentOffset,
                                                        null,
                                                        extensionalCharInput);

                if (this.CapturedHoverInputChar == null)
                {
                    extensionalCharInput.PointerEntered(args);

                    Rect runBounds = this.textArea.RenderManager.GetRunBoundsByDocumentOffset(documentOffset);

                    this.CapturedHoverInputChar = new CapturedInputChar(extensionalCharInput, documentOffset, runBounds);
                }

                extensionalCharInput.PointerHover(args);
            }

            return extensionalChar;
        }

        /// <summary>
        /// The char under the pointer between hover events. It is separate from
        /// CapturedInputCharList, which only holds pressed chars.
        /// </summary>
        private CapturedInputChar CapturedHoverInputChar { get; set; }

        #endregion

        private void TextArea_OnFeatureChanged()
        {
            if (this.textArea.DocumentManager.CurrentFeature.HasFeature(Features.EditTextReadOnlyFeature))
            {
                this.UpdateCursor();
            }
            else
            {
                // When editing is off, the local cursor value is cleared so the area falls back to
                // its inherited or styled cursor.
                this.textArea.ClearValue(TextArea.CursorProperty);
            }
        }

        #region Extensional char capture input

        /// <summary>
        /// Maps an input Id to the char it pressed. Entries are added in TextArea_InputDown and
        /// removed on that Id's release or next press.
        /// </summary>
        private Dictionary<int, CapturedInputChar> CapturedInputCharList { get; } = new Dictionary<int, CapturedInputChar>();

        private DocumentOffset GetDocumentOffset(Point correctPosition)
        {
            // The lookup works from run bounds. TryGetExtensionalChar treats a
            // DefaultDocumentOffset result as no char under the point.
            return this.textArea.RenderManager.GetDocumentOffsetByPositionFromRunBounds(correctPosition);
        }

        private TextEditorInputEventArgs BuildTextEditorInputEventArgs(DeviceInputEventArgs e, CapturedInputChar capturedInputChar)
        {
            // Uses the offset and bounds saved at press time, not the pointer's current spot, so a
            // char sees itself at the same place for the whole gesture.
            return new TextEditorInputEventArgs(e,
                                                this.textArea,
                                                capturedInputChar.DocumentOffset,
                                                capturedInputChar.RenderBounds,
                                                capturedInputChar.CaptureChar);
        }

        #endregion

        /// <summary>
        /// Puts the caret before the char when the press is in its leading half, and after it
        /// otherwise. The half is measured along the text direction. For example, a run at Left 100
        /// with Width 20: X 105 gives 5, not over 10, so the offset is documentOffset − 1; X 115
        /// gives 15, so the offset is documentOffset.
        /// </summary>
        private void SetCurrentCaretOffset(DocumentOffset documentOffset, Rect runBounds, Point position)
        {
            bool isInsertLeft = true;
            if (this.textArea.DocumentManager.ArrangingType == ArrangingType.LeftToRight_TopToBottom)
            {
                if (position.X - runBounds.Left > runBounds.Width / 2)
                {
                    isInsertLeft = false;
                }
                else
                {
                    isInsertLeft = true;
                }
            }
            else
            {
                if (position.Y - runBounds.Top > runBounds.Height / 2)
                {
                    isInsertLeft = false;
                }
                else
                {
                    isInsertLeft = true;
                }
            }

            CaretOffset caretOffset;
            if (isInsertLeft)
            {
                caretOffset = new CaretOffset() { Offset = documentOffset - 1 };
            }
            else
            {
                caretOffset = new CaretOffset() { Offset = documentOffset };
            }

            this.SetCurrentCaretOffset(caretOffset);
        }

        private void SetCurrentCaretOffset(CaretOffset caretOffset)
        {
            // An invalid offset, such as a position that hit no text, leaves the caret where it
            // was.
            if (caretOffset != CaretOffset.Invalid)
            {
                this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset = caretOffset;
            }
        }

        private void SelectChar(DocumentOffset documentOffset)
        {
            // Caret offsets documentOffset − 1 and documentOffset sit on either side of the char,
            // so this selects exactly that one char.
            this.textArea.DocumentManager.Selection = new Selection(new CaretOffset { Offset = documentOffset - 1 }, new CaretOffset { Offset = documentOffset });
        }

        private bool TryGetExtensionalChar(DocumentOffset documentOffset, out ExtensionalChar extensionalChar)
        {
            extensionalChar = null;

            if (documentOffset == DocumentOffset.DefaultDocumentOffset)
            {
                return false;
            }

            // A char that is not an ExtensionalChar returns false with a null out value, which
            // callers treat the same as no hit.
            if (this.textArea.DocumentManager.CharsManager.Chars[documentOffset] is ExtensionalChar tempExtensionalChar)
            {
                extensionalChar = tempExtensionalChar;
                return true;
            }

            return false;
        }

        #region EditX right click menu

        private void CleanContextMenu()
        {
            // Clearing the menu stops a press consumed by an interactive char from also showing an
            // old context menu.
            this.textArea.ContextMenu = null;
        }

        private void UpdateContextMenu()
        {
            ContextMenu textContextMenu;

            // A custom provider attached to the text area replaces the whole default menu:
            // standard items, extension items and hyperlink items alike.
            TextContextMenuProvider textContextMenuProvider = TextContextMenuProvider.GetCustomTextContextMenu(this.textArea);
            if (textContextMenuProvider != null)
            {
                textContextMenu = textContextMenuProvider.BuildContextMenu(this.textArea);
            }
            else
            {
                textContextMenu = new ContextMenu()
                {
                    Style = this.textContextMenuStyle
                };

                this.AddNormalMenuItem(textContextMenu);

                List<MenuItem> hyperlinkMenuItems = this.GetHyperlinkMenuItem();

                // The separator is added only if at least one extension or hyperlink item follows,
                // so a menu never ends in a bare separator.
                if (hyperlinkMenuItems.Count + this.textArea.ExtentionContextMenuItems.Count > 0)
                {
                    textContextMenu.Items.Add(new Separator() { Style = this.textContextMenuSeparatorStyle });

                    foreach (MenuItem extraMenuItem in this.textArea.ExtentionContextMenuItems)
                    {
                        // Extension items are cloned because a WPF element can have only one
                        // logical parent, and the menu is rebuilt on every right press.
                        textContextMenu.Items.Add(extraMenuItem.Clone());
                    }

                    foreach (MenuItem hyperlinkMenuItem in hyperlinkMenuItems)
                    {
                        textContextMenu.Items.Add(hyperlinkMenuItem);
                    }
                }
            }

            // An empty menu is not assigned, so whatever ContextMenu the area already had stays in
            // place.
            if (textContextMenu.Items.Count > 0)
            {
                this.textArea.ContextMenu = textContextMenu;
            }
        }

        private List<MenuItem> GetHyperlinkMenuItem()
        {
            // Without the hyperlink feature, an empty list keeps hyperlink entries and their
            // separator out of the menu.
            if (!this.textArea.DocumentManager.CurrentFeature.HasFeature(Features.ChangeHyperlinkReadOnlyFeature))
            {
                return new List<MenuItem>(0);
            }

            return textArea.GetHyperlinkMenuItem(this.textMenuItemStyle);
        }

        private void AddNormalMenuItem(ContextMenu textContextMenu)
        {
            Feature currentFeature = this.textArea.DocumentManager.CurrentFeature;

            textContextMenu.AddNormalMenuItem(currentFeature, this.textMenuItemStyle);
        }

        #endregion EditX right click menu

        #region EditX drag text

        /// <summary>
        /// Handles text dropped on the area, from this editor or elsewhere. It inserts at the caret
        /// placed during DragOver. Moves inside the same area adjust for text removed before the
        /// drop point, and the dropped text ends up selected.
        /// </summary>
        private void TextArea_OnDrop(object sender, DragEventArgs e) // EditX
        {
            if (!this.textArea.DocumentManager.CurrentFeature.HasFeature(Features.DragTextReadOnlyFeature))
            {
                return;
            }

            // Marked handled before any early return, so a refused or ignored drop does not reach
            // other handlers.
            e.Handled = true;

            // Restore caret type
            this.textArea.Caret.SetCaretType(CaretType.Normal);
            if (!TextHelperInner.IsEditorSupport(e))
            {
                this.textArea.OnPasteNotSupported();
                return;
            }

            // File drops are refused without inserting anything.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            Point correctPosition = TextHelperInner.CorrectPosition(e, this.textArea);

            // Hitting selection
            if (TextHelperInner.IsHittingSelection(this.textArea, correctPosition))
            {
                // Dropping onto the dragged selection itself changes no text; only the selection
                // is cleared.
                this.textArea.DocumentManager.ClearSelection();
                this.textArea.OnDropTextCompleted();
                return;
            }

            // The selection is not hitted. Therefore, we need to delete the selected text first, and insert the text
            // on the position dropped.
            using (var transaction = this.textArea.DocumentManager.UndoRedo.BeginTransaction())
            {
                // If the drag input source is from other text-editor, modify its content.
                if (e.Data.GetData("source") is TextEditor textEditor)
                {
                    // Can't drag and drop text to same TextArea, so prevent it.
                    if (!textEditor.TextArea.Equals(this.textArea))
                    {
                        // Remove the text which has been drag-drop.
                        textEditor.EditTextWithUndoRedo(textEditor.Selection.ToSegment(), string.Empty);

                        // Current offset should be the insert position.
                        CaretOffset absInsertOffset = this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset;

                        // Insert the text into the correct position.
                        TextHelperInner.PasteText(this.textArea, new DataObjectAdapter(e.Data), true);

                        // Now that the selection is the text region currently inserted.
                        this.textArea.DocumentManager.Selection = new Selection(absInsertOffset, this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset);
                    }
                    else
                    {
                        // Store the previous information.
                        ISelection prevSelection = this.textArea.DocumentManager.Selection;
                        CaretOffset prevCaretOffset = this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset;

                        // Now cancel the selection.
                        this.textArea.DocumentManager.ClearSelection();

                        // Case 1: Drag the token text to the bottom in the same text area.
                        if (prevSelection.BehindOffset.Offset < prevCaretOffset.Offset)
                        {
                            // Remove the text which has been drag-drop
                            this.textArea.DocumentManager.EditChar(prevSelection.ToSegment(), string.Empty);

                            // Removing the selection before the drop point shifts the drop point
                            // back by the selection length. For example, selection 2–5 (length 3)
                            // dropped at caret 10 inserts at 7 and selects 7 to 7 + pasted count.
                            int absInsertOffset = prevCaretOffset.Offset - prevSelection.Length;
                            this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset = new CaretOffset() { Offset = absInsertOffset };

                            // Insert the clipping text into the correct position again.
                            int copyCharsCount = TextHelperInner.PasteText(this.textArea, new DataObjectAdapter(e.Data), true);

                            // Recover the selection.
                            this.textArea.DocumentManager.Selection = new Selection(new CaretOffset() { Offset = absInsertOffset }, new CaretOffset() { Offset = absInsertOffset + copyCharsCount });
                        }
                        else if (prevSelection.FrontOffset.Offset > prevCaretOffset.Offset)
                        {
                            // Case 2: Drag the token text to the top in the same text area.
                            this.textArea.DocumentManager.EditChar(prevSelection.ToSegment(), string.Empty);

                            // Restore caret position
                            this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset = prevCaretOffset;

                            // Insert the clipping text into the correct position again.
                            int copyCharsCount = TextHelperInner.PasteText(this.textArea, new DataObjectAdapter(e.Data), true);
                            // With the drop point before the selection, removing the selection
                            // does not shift it, so the saved caret is the insert position. When
                            // the caret is inside the selection, neither case runs and only the
                            // cleared selection remains.
                            this.textArea.DocumentManager.Selection = new Selection(prevCaretOffset, new CaretOffset() { Offset = prevCaretOffset.Offset + copyCharsCount });
                        }
                    }
                }
                else
                {
                    // Paste text.
                    TextHelperInner.PasteText(this.textArea, new DataObjectAdapter(e.Data), true);
                }

                // The removal and insertion are committed as one transaction of this area's
                // undo/redo manager.
                transaction.Commit();
            }

            this.textArea.OnDropTextCompleted();
        }

        /// <summary>
        /// When the drag leaves, the caret is shown as transparent so no drop position is implied.
        /// </summary>
        private void TextArea_OnDragLeave(object sender, DragEventArgs e)
        {
            // Set caret type as transparent.
            this.textArea.Caret.SetCaretType(CaretType.Transparent);
            // Prompt leave.
            this.textArea.Caret.Show();
        }

        private void TextArea_OnDragOver(object sender, DragEventArgs e)
        {
            // Instruct us to actually drop.
            this.textArea.Caret.SetCaretType(CaretType.DragOver);
            Point position = TextHelperInner.CorrectPosition(e, this.textArea);
            CaretOffset caretOffset = this.textArea.RenderManager.GetCaretOffsetByPosition(position);
            // The caret follows the pointer during the drag, and TextArea_OnDrop later reads this
            // offset as the insertion point.
            this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset = caretOffset;
        }

        #endregion

        private void UpdateCursor()
        {
            // Left-to-right layout uses the horizontal text cursor; every other arrangement uses
            // the vertical one.
            this.textArea.Cursor = this.textArea.DocumentManager.ArrangingType == ArrangingType.LeftToRight_TopToBottom
                ? HorizontalCursor.Value
                : VerticalCursor.Value;
        }

        /// <summary>
        /// A plain click either arms a text drag, when it lands in the selection of a non-empty
        /// document, or sets the caret or selection. It then takes focus and captures the mouse so
        /// later moves and the release reach this handler.
        /// </summary>
        private void HandleSingleClick(System.Windows.Input.InputEventArgs e, ExtensionalChar extensionalChar, DocumentOffset documentOffset, Point correctPosition)
        {
            // Set selection
            CaretOffset pressedCaretOffset = this.textArea.RenderManager.GetCaretOffsetByPosition(correctPosition);

            this.isDrag = TextHelperInner.IsHittingSelection(this.textArea, pressedCaretOffset);

            if (this.textArea.DocumentManager.CharsManager.CharCount == 0)
            {
                this.isDrag = false;
            }

            if (!this.isDrag)
            {
                // A click-selectable extensional char is selected from the caret position under
                // the pointer to the char's document offset.
                if (extensionalChar?.IsClickSelectionEnable == true)
                {
                    this.textArea.DocumentManager.Selection = new Selection(
                        pressedCaretOffset,
                        new CaretOffset { Offset = documentOffset });
                }
                else
                {
                    this.textArea.DocumentManager.ClearSelection();
                    this.SetCurrentCaretOffset(pressedCaretOffset);
                }
            }

            this.textArea.Focus();

            // SubTree capture keeps moves from child elements, such as the scrollbar, coming to
            // the area during the drag.
            Mouse.Capture(this.textArea, CaptureMode.SubTree); // Capture the mouse, including the scrollbar 

            // To ensure this event can be handled next by some component like Select-All with ContextMenu.
            this.textArea.Caret.SetCaretType(CaretType.Normal);

            // Burst to prompt
            this.textArea.Caret.Show();

            // The event is handled so the parent does not process the same click.
            e.Handled = true;
        }

        private void HandleDoubleClick(System.Windows.Input.InputEventArgs e, ExtensionalChar extensionalChar, DocumentOffset documentOffset)
        {
            // A click-selectable extensional char gets a single-char selection and a notification.
            // isDrag is cleared, since the first click may have armed a drag.
            if (extensionalChar?.IsClickSelectionEnable == true)
            {
                this.SelectChar(documentOffset);
                this.textArea.OnDoubleClickExtensionalChar(extensionalChar);
                this.isDrag = false;
                e.Handled = true;
            }
            else if (this.textArea.DocumentManager.CurrentFeature.HasFeature(Features.SelectReadOnlyFeature))
            {
                // Double click select all
                this.textArea.DocumentManager.SelectAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Drags the current selection as a Move. isDrag is cleared after the blocking call
        /// returns, so a later move does not start a second drag.
        /// </summary>
        private void HandleDragText()
        {
            //CAE-8730+CAE-8738
            this.textArea.OnDragTextStarting();
            System.Windows.DragDrop.DoDragDrop(this.textArea, this.textArea.CreateDataObjectFromSelection(), DragDropEffects.Move);
            this.textArea.OnDragTextCompleted();
            this.isDrag = false;
        }

        private void HandleDragSelect(RoutedEventArgs e)
        {
            //selection drag 不响应双击选择
            if (this.gestureRecognizer.ClickCount % 2 == 0) // 之前double drag 之后还会进入到本函数
            {
                return;
            }

            // The anchor is the existing selection's start if there is one, otherwise the caret. A
            // new drag therefore starts from the caret placed by the click, and later moves keep
            // the same anchor.
            CaretOffset startOffset = this.textArea.DocumentManager.Selection.IsEmpty
                ? this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset
                : this.textArea.DocumentManager.Selection.StartOffset;

            Point position = TextHelperInner.CorrectPosition(e, this.textArea);

            CaretOffset caretOffset = this.textArea.RenderManager.GetCaretOffsetByPosition(position);

            CaretOffset offset = this.textArea.RenderManager.GetCaretOffsetByPosition(position);

            this.textArea.DocumentManager.Selection = new Selection(startOffset, offset);

            this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset = caretOffset;
        }

        /// <summary>
        /// Snapshot of an interactive char with its offset and run bounds taken at press or hover
        /// entry. The bounds are not refreshed later, even if layout changes while the char is
        /// captured.
        /// </summary>
        private class CapturedInputChar
        {
            public CapturedInputChar(IInputInteropExtensionalChar captureChar, DocumentOffset documentOffset, Rect renderBounds)
            {
                this.CaptureChar = captureChar;
                this.DocumentOffset = documentOffset;
                this.RenderBounds = renderBounds;
            }

            public IInputInteropExtensionalChar CaptureChar { get; }

            public DocumentOffset DocumentOffset { get; }

            public Rect RenderBounds { get; }
        }
    }
}
