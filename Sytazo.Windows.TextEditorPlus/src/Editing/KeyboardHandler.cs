/*
 * Wires keyboard input for the text area. Key gestures map to routed commands, and command
 * bindings send those commands to handlers that move the caret, change the selection, delete,
 * insert a tab or newline, paste, cut, copy, undo and redo through the DocumentManager. Caret and
 * selection commands first pass through a rotation step: the text area's angle relative to its
 * root visual is measured, and the direction bits of the move or selection type are remapped to
 * match the rotated layout. Feature flags on the manager's current feature set gate several
 * handlers, either inside the handler or in a CanExecute callback.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using Forms = System.Windows.Forms;

namespace Sytazo.Windows.TextEditorPlus.Editing {
    /// <summary>
    /// 键盘处理，依赖文本编辑操作
    /// </summary>
    internal class KeyboardHandler {

        /// <summary>
        /// The element whose CommandBindings and InputBindings receive every binding made here; it
        /// is also the visual measured for rotation.
        /// </summary>
        private readonly TextArea textArea;
        /// <summary>
        /// Holds the DocumentManager read once at construction; several handlers below read
        /// textArea.DocumentManager again instead of using this field.
        /// </summary>
        private readonly DocumentManager docMgr;

        /// <summary>
        /// Both fields are assigned before the bindings are registered, because the handlers
        /// created in setCommands use them when they run.
        /// </summary>
        internal KeyboardHandler ( TextArea textArea ) {
            this.textArea = textArea;
            this.docMgr = textArea.DocumentManager;
            setCommands();
            setInputKeys();
        }

        /// <summary>
        /// Registers one CommandBinding per routed command; caret and selection bindings get a
        /// closure built for a specific move or selection type rather than a shared handler.
        /// </summary>
        private void setCommands () {
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveLeftByCharacter, moveCaret ( CaretMoveType.LeftByCharacter ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveRightByCharacter, moveCaret ( CaretMoveType.RightByCharacter ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveLeftByWord, moveCaret ( CaretMoveType.LeftByWord ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveRightByWord, moveCaret ( CaretMoveType.RightByWord ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveUpByLine, moveCaret ( CaretMoveType.UpByLine ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveDownByLine, moveCaret ( CaretMoveType.DownByLine ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveToLineStart, moveCaret ( CaretMoveType.LineStart ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveToLineEnd, moveCaret ( CaretMoveType.LineEnd ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveToDocumentStart, moveCaret ( CaretMoveType.DocumentStart ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.MoveToDocumentEnd, moveCaret ( CaretMoveType.DocumentEnd ) ) );
            // The custom arrow-key commands are bound next to the standard EditingCommands moves;
            // setInputKeys routes the bare and Ctrl arrow keys to these custom commands.
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.MoveLeftCommand, moveCaret ( CaretMoveType.Left ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.MoveRightCommand, moveCaret ( CaretMoveType.Right ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.MoveUpCommand, moveCaret ( CaretMoveType.Up ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.MoveDownCommand, moveCaret ( CaretMoveType.Down ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ControlLeftCommand, moveCaret ( CaretMoveType.ControlLeft ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ControlRightCommand, moveCaret ( CaretMoveType.ControlRight ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ControlUpommand, moveCaret ( CaretMoveType.ControlUp ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ControlDownCommand, moveCaret ( CaretMoveType.ControlDown ) ) );
            // Shift and Ctrl+Shift arrow commands extend the selection through the same
            // rotation-aware path as caret moves.
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ShiftLeftCommand, SelectText ( SelectionType.ShiftLeft ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ShiftRightCommand, SelectText ( SelectionType.ShiftRight ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ShiftUpommand, SelectText ( SelectionType.ShiftUp ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ShiftDownCommand, SelectText ( SelectionType.ShiftDown ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ControlShiftLeftCommand, SelectText ( SelectionType.ControlShiftLeft ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ControlShiftRightCommand, SelectText ( SelectionType.ControlShiftRight ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ControlShiftUpommand, SelectText ( SelectionType.ControlShiftUp ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.ControlShiftDownCommand, SelectText ( SelectionType.ControlShiftDown ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( ApplicationCommands.SelectAll, SelectText ( SelectionType.All ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectLeftByCharacter, SelectText ( SelectionType.LeftByCharacter ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectRightByCharacter, SelectText ( SelectionType.RightByCharacter ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectLeftByWord, SelectText ( SelectionType.LeftByWord ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectRightByWord, SelectText ( SelectionType.RightByWord ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectUpByLine, SelectText ( SelectionType.UpByLine ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectDownByLine, SelectText ( SelectionType.DownByLine ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectToLineStart, SelectText ( SelectionType.LineStart ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectToLineEnd, SelectText ( SelectionType.LineEnd ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectToDocumentStart, SelectText ( SelectionType.DocumentStart ) ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.SelectToDocumentEnd, SelectText ( SelectionType.DocumentEnd ) ) );
            // Backspace and Delete both go to the private OnDeleteCharacter below; only the
            // isBackspace flag differs.
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.Backspace, OnDeleteCharacter ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.Delete, OnDelete ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.AttachingEnterCommand, OnEnter ) );
            // Cut, copy and paste have CanExecute callbacks that check feature flags, so these
            // commands can be disabled while the other bindings here have none.
            textArea.CommandBindings.Add ( new CommandBinding ( ApplicationCommands.Copy, OnCopy, CanCopy ) );
            textArea.CommandBindings.Add ( new CommandBinding ( ApplicationCommands.Cut, OnCut, CanCut ) );
            textArea.CommandBindings.Add ( new CommandBinding ( ApplicationCommands.Paste, OnPaste, CanPaste ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.DeleteNextWord, OnDeleteNextWord ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.DeletePreviousWord, OnDeletePreviousWord ) );
            textArea.CommandBindings.Add ( new CommandBinding ( SetFormatCommands.PastePlainTextCommand, OnPastePlainText ) );
            textArea.CommandBindings.Add ( new CommandBinding ( ApplicationCommands.Undo, OnUndo, CanUndo ) );
            textArea.CommandBindings.Add ( new CommandBinding ( ApplicationCommands.Redo, OnRedo, CanRedo ) );
            textArea.CommandBindings.Add ( new CommandBinding ( EditingCommands.TabForward, OnTabForward ) );
        }

        /// <summary>
        /// Maps physical keys and modifier combinations to the commands bound above; a gesture only
        /// takes effect if setCommands bound its command.
        /// </summary>
        private void setInputKeys () {
            // Bare arrow keys go to the custom SetFormatCommands, not to
            // EditingCommands.MoveLeftByCharacter and its siblings.
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.MoveLeftCommand, Key.Left, ModifierKeys.None ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.MoveRightCommand, Key.Right, ModifierKeys.None ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.MoveUpCommand, Key.Up, ModifierKeys.None ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.MoveDownCommand, Key.Down, ModifierKeys.None ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ControlLeftCommand, Key.Left, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ControlRightCommand, Key.Right, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ControlUpommand, Key.Up, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ControlDownCommand, Key.Down, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ShiftLeftCommand, Key.Left, ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ShiftRightCommand, Key.Right, ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ShiftUpommand, Key.Up, ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ShiftDownCommand, Key.Down, ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ControlShiftLeftCommand, Key.Left, ModifierKeys.Control | ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ControlShiftRightCommand, Key.Right, ModifierKeys.Control | ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ControlShiftUpommand, Key.Up, ModifierKeys.Control | ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.ControlShiftDownCommand, Key.Down, ModifierKeys.Control | ModifierKeys.Shift ) );
            // Home and End map to line start or end, with Ctrl to document start or end, and Shift
            // for the selecting variants below.
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.MoveToLineStart, Key.Home, ModifierKeys.None ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.MoveToLineEnd, Key.End, ModifierKeys.None ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.MoveToDocumentStart, Key.Home, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.MoveToDocumentEnd, Key.End, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.Backspace, Key.Back, ModifierKeys.None ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.Delete, Key.Delete, ModifierKeys.None ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.SelectToLineStart, Key.Home, ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.SelectToLineEnd, Key.End, ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.SelectToDocumentStart, Key.Home, ModifierKeys.Control | ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.SelectToDocumentEnd, Key.End, ModifierKeys.Control | ModifierKeys.Shift ) );
            // Ctrl+Shift+V is plain-text paste and Ctrl+V is the ordinary paste, whose rich or
            // plain mode depends on DefaultPasteType.
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.PastePlainTextCommand, Key.V, ModifierKeys.Control | ModifierKeys.Shift ) );
            textArea.InputBindings.Add ( new KeyBinding ( ApplicationCommands.Paste, Key.V, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( ApplicationCommands.Copy, Key.C, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( ApplicationCommands.Cut, Key.X, ModifierKeys.Control ) );
            // Ctrl+Enter and Shift+Enter both run the same command, which inserts a newline in
            // OnEnter.
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.AttachingEnterCommand, Key.Enter, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( SetFormatCommands.AttachingEnterCommand, Key.Enter, ModifierKeys.Shift ) );
            // Tab with no modifiers inserts a tab character via OnTabForward.
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.TabForward, Key.Tab, ModifierKeys.None ) );
            // Ctrl+Delete and Ctrl+Back remove a whole word in the matching direction.
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.DeleteNextWord, Key.Delete, ModifierKeys.Control ) );
            textArea.InputBindings.Add ( new KeyBinding ( EditingCommands.DeletePreviousWord, Key.Back, ModifierKeys.Control ) );
        }

        #region MoveCaret

        /// <summary>
        /// Returns a fresh handler that captures the move type, so a single method can serve every
        /// caret command.
        /// </summary>
        private ExecutedRoutedEventHandler moveCaret ( CaretMoveType type ) {
            return delegate ( object o, ExecutedRoutedEventArgs args ) { moveCaretInner ( type ); };
        }

        /// <summary>
        /// Does nothing unless the current feature set has CaretReadOnlyFeature; otherwise it
        /// remaps the move for rotation, computes the target offset, and hands it to the document
        /// manager.
        /// </summary>
        private void moveCaretInner ( CaretMoveType type ) {
            if ( !docMgr.CurrentFeature.HasFeature ( Features.CaretReadOnlyFeature ) ) {
                return;
            }
            // The rotation remap has to come before the offset lookup, because
            // CaretNavigationHelper works from the already remapped type.
            type = this.transformCaretMove ( type );
            CaretOffset caretOffset = CaretNavigationHelper.GetNewCaretOffset ( textArea, type );
            docMgr.MoveCaret ( caretOffset );
        }

        /// <summary>
        /// 转换移动光标
        /// </summary>
        private CaretMoveType transformCaretMove ( CaretMoveType type ) {
            // Uses the integer overload, so only the low four direction bits of the move type are
            // remapped and any other flag bits are kept.
            return ( CaretMoveType ) this.transformDirection ( ( Int32 ) type );
        }

        /// <summary>
        /// 转换操作方向
        /// </summary>
        /// <param name="direction">方向，低 4 位为 <see cref="Direction"/></param>
        /// <returns>转换后的方向，保留了其他不属于 <see cref="Direction"/> 的标记位信息</returns>
        private Int32 transformDirection ( Int32 direction ) {
            // Only the low four bits are treated as a Direction; for an input of 0x12, dir comes
            // from 0x2.
            Direction dir = ( Direction ) ( direction & 0xF );
            Direction transformedDir = this.transformDirection ( dir );
            // Joins the untouched high bits with the remapped direction; in the 0x12 example the
            // result is 0x10 OR'd with the mapped value of 0x2.
            return ( direction & ~0xF ) | ( Int32 ) transformedDir;
        }

        /// <summary>
        /// 转换方向
        /// </summary>
        /// <param name="direction">方向枚举 <see cref="Direction"/></param>
        /// <returns>转换后的方向</returns>
        private Direction transformDirection ( Direction direction ) {
            // None is returned at once, so types without a direction never trigger the rotation
            // measurement.
            if ( direction == Direction.None ) {
                return direction;
            }

            // Signed angle in degrees, within -180 to 180, of the text area's x axis relative to
            // its root visual.
            Double angle = this.getTextAreaRotationAngle ();
            Direction result;

            // From -75 to 75 degrees inclusive the keys are left unchanged. (75, 105] and (-105,
            // -75) are quarter turns. (105, 180] and [-180, -105] are a half turn; at exactly -105
            // degrees the half-turn mapping applies.
            if ( ( angle <= 0 && angle >= -75 ) || ( angle > 0 && angle <= 75 ) ) {
                // 顺时针、逆时针小于等于一个象限位置不变换
                result = direction;
            } else if ( angle > 75 && angle <= 105 ) {
                // 第二象限顺时针变换 左->下、右->上、上->左，下->右
                switch ( direction ) {
                    // At about 90 degrees, for example a rotation of 90, pressing Left produces a
                    // Down move.
                    case Direction.Left:
                        result = Direction.Down;
                        break;
                    case Direction.Right:
                        result = Direction.Up;
                        break;
                    case Direction.Up:
                        result = Direction.Left;
                        break;
                    case Direction.Down:
                        result = Direction.Right;
                        break;
                    default:
                        result = direction;
                        break;
                }
            } else if ( ( angle > 105 && angle <= 180 ) || ( angle <= -105 && angle >= -180 ) ) {
                // 第三象限变换 左->右、右->左、上->下，下->上
                switch ( direction ) {
                    // At about 180 degrees each arrow produces its opposite, so Left becomes
                    // Right.
                    case Direction.Left:
                        result = Direction.Right;
                        break;
                    case Direction.Right:
                        result = Direction.Left;
                        break;
                    case Direction.Up:
                        result = Direction.Down;
                        break;
                    case Direction.Down:
                        result = Direction.Up;
                        break;
                    default:
                        result = direction;
                        break;
                }
            } else if ( angle < -75 && angle > -105 ) {
                // 第四象限变换 左->上、右->下、上->右，下->左
                switch ( direction ) {
                    // At about -90 degrees the mapping is the reverse of the +90 case: Left
                    // becomes Up.
                    case Direction.Left:
                        result = Direction.Up;
                        break;
                    case Direction.Right:
                        result = Direction.Down;
                        break;
                    case Direction.Up:
                        result = Direction.Right;
                        break;
                    case Direction.Down:
                        result = Direction.Left;
                        break;
                    default:
                        result = direction;
                        break;
                }
            } else {
                // 不可能的情况
                throw new ArgumentOutOfRangeException ( $"{nameof ( angle )}" );
            }

            // Logs the measured angle together with the original and remapped directions, for each
            // remap that reaches this point.
            TextTracer.Debug ( $"角度：{angle}；变更键盘方向键从 {direction} 到 {result}", nameof ( KeyboardHandler ) );
            return result;
        }

        /// <summary>
        /// 获取文本框旋转角度
        /// </summary>
        /// <returns>角度值</returns>
        private Double getTextAreaRotationAngle () {
            // The text area itself is the starting visual, and its topmost visual ancestor serves
            // as the reference frame.
            Visual child = this.textArea;
            Visual ancestor = getRootVisual ( child );

            // 从文本域到顶层布局控件的变换矩阵
            Matrix matrix = (( MatrixTransform ) child.TransformToAncestor ( ancestor )).Value;

            // 测试向量
            Vector test = new Vector ( 1, 0 );
            // Matrix.Transform on a Vector ignores the matrix offset, so translation has no effect
            // and only rotation, scale and skew change the test vector.
            Vector actual = matrix.Transform ( test );

            // For a 90 degree RotateTransform the unit x vector maps to (0, 1), and AngleBetween
            // returns 90.
            return Vector.AngleBetween ( test, actual );
        }

        /// <summary>
        /// 获取可视子树的根容器节点
        /// <para>注：RootVisual会使用 <see cref="Visual.TransformToAncestor(Visual)"/>方法，确保是最大最外层容器</para>
        /// </summary>
        /// <param name="visual">可视对象</param>
        /// <returns>根容器节点对象</returns>
        private static Visual getRootVisual ( Visual visual ) {
            // A null start is rejected with ArgumentNullException before the walk.
            if ( visual == null ) {
                throw new ArgumentNullException ( $"{ nameof ( visual ) }" );
            }
            Visual root = visual;
            DependencyObject targetObject = VisualTreeHelper.GetParent ( visual );
            // Walks up the visual tree until GetParent returns null, and keeps the last ancestor
            // that is a Visual; if the start has no parent it is returned unchanged.
            while ( targetObject != null ) {
                Visual targetVisual = targetObject as Visual;
                // Parents that are not Visual are passed through during the walk but never become
                // the result.
                if ( targetVisual != null ) {
                    root = targetVisual;
                }
                targetObject = VisualTreeHelper.GetParent ( targetObject );
            }
            return root;
        }

        #endregion

        #region SelectText

        /// <summary>
        /// Builds a per-type handler for selection commands, in the same way moveCaret does for
        /// caret moves.
        /// </summary>
        private ExecutedRoutedEventHandler SelectText ( SelectionType type ) {
            return delegate ( object o, ExecutedRoutedEventArgs args ) { selectTextInner ( type ); };
        }

        /// <summary>
        /// Does nothing unless the current feature set has SelectReadOnlyFeature; otherwise it
        /// remaps the selection type for rotation, builds the new selection, and applies it.
        /// </summary>
        private void selectTextInner ( SelectionType type ) {
            if ( !docMgr.CurrentFeature.HasFeature ( Features.SelectReadOnlyFeature ) ) {
                return;
            }

            // Shares the low-four-bit direction remap with caret moves, so Shift+arrow follows the
            // same rotated layout as a bare arrow.
            type = this.transformeSelectionType ( type );
            ISelection selection = TextSelectHelper.Select ( textArea, type );
            docMgr.Select ( selection );
        }

        /// <summary>
        /// 转换选择类型
        /// </summary>
        private SelectionType transformeSelectionType ( SelectionType type ) {
            // The SelectionType value goes through the same integer remap, so any flag bits above
            // the low four pass through unchanged.
            return ( SelectionType ) this.transformDirection ( ( Int32 ) type );
        }

        #endregion

        #region Delete

        /// <summary>
        /// Backspace path; the parameterless call uses the default isBackspace of true.
        /// </summary>
        private void OnDeleteCharacter ( object sender, ExecutedRoutedEventArgs e ) {
            this.OnDeleteCharacter ();
        }

        /// <summary>
        /// Delete key path; passing false makes the empty-selection case delete the character after
        /// the caret.
        /// </summary>
        private void OnDelete ( object sender, ExecutedRoutedEventArgs e ) {
            this.OnDeleteCharacter ( false );
        }

        /// <summary>
        /// Replaces any current selection with one running from the caret to the end of the next
        /// word, then replaces that range with an empty string.
        /// </summary>
        private void OnDeleteNextWord ( object sender, ExecutedRoutedEventArgs e ) {
            //添加到选择区域
            this.textArea.DocumentManager.Select ( TextSelectHelper.Select ( this.textArea, SelectionType.RightByWord ) );

            //删除选择
            this.textArea.DocumentManager.EditChar ( string.Empty );

            // Clears the selection afterwards, so no empty selection stays active once the text is
            // removed.
            this.textArea.DocumentManager.ClearSelection ();
        }

        /// <summary>
        /// Mirrors OnDeleteNextWord, selecting back to the start of the previous word before
        /// deleting.
        /// </summary>
        private void OnDeletePreviousWord ( object sender, ExecutedRoutedEventArgs e ) {
            //添加到选择区域
            this.textArea.DocumentManager.Select ( TextSelectHelper.Select ( this.textArea, SelectionType.LeftByWord ) );

            //删除选择
            this.textArea.DocumentManager.EditChar ( string.Empty );

            this.textArea.DocumentManager.ClearSelection ();
        }

        #endregion

        /// <summary>
        /// Inserts a tab only when the text area itself has keyboard focus; when it doesn't, the
        /// handler returns without marking the event handled.
        /// </summary>
        private void OnTabForward ( object sender, ExecutedRoutedEventArgs e ) {
            if ( !this.textArea.IsKeyboardFocused ) {
                return;
            }

            this.textArea.DocumentManager.EditChar ( "\t" );
            // Marks the command handled so routing stops after the tab is inserted.
            e.Handled = true;
        }

        #region Undo/Redo

        /// <summary>
        /// Undo and redo are enabled from the UndoRedo stack's own CanUndo and CanRedo flags.
        /// </summary>
        private void CanRedo ( object sender, CanExecuteRoutedEventArgs e ) {
            e.CanExecute = this.textArea.DocumentManager.UndoRedo.CanRedo;
            e.Handled = true;
        }

        /// <summary>
        /// Checks CanRedo again before redoing, since Executed can still run after the state has
        /// changed; the event is marked handled in either case.
        /// </summary>
        private void OnRedo ( object sender, ExecutedRoutedEventArgs e ) {
            if ( this.textArea.DocumentManager.UndoRedo.CanRedo ) {
                this.textArea.DocumentManager.UndoRedo.Redo ();
            }
            e.Handled = true;
        }

        private void CanUndo ( object sender, CanExecuteRoutedEventArgs e ) {
            e.CanExecute = this.textArea.DocumentManager.UndoRedo.CanUndo;
            e.Handled = true;
        }

        private void OnUndo ( object sender, ExecutedRoutedEventArgs e ) {
            if ( this.textArea.DocumentManager.UndoRedo.CanUndo ) {
                this.textArea.DocumentManager.UndoRedo.Undo ();
            }
            e.Handled = true;
        }

        #endregion

        #region Paste

        /// <summary>
        /// Plain-text paste always passes false, whatever the default paste type is.
        /// </summary>
        private void OnPastePlainText ( object sender, ExecutedRoutedEventArgs e ) {
            this.Paste ( false );
        }

        /// <summary>
        /// Ordinary paste is rich only when the manager's DefaultPasteType is RichText; any other
        /// value pastes plain text.
        /// </summary>
        private void OnPaste ( object sender, ExecutedRoutedEventArgs e ) {
            Paste ( this.docMgr.DefaultPasteType == PasteType.RichText );
        }

        /// <summary>
        /// Reads the clipboard, lets the text area's pasting hook veto the paste, then inserts the
        /// data and clears the selection.
        /// </summary>
        private void Paste ( bool isRichText ) {
            Forms::IDataObject cb;
            try {
                // Any exception while reading the clipboard ends the paste quietly, and the
                // document is left untouched.
                cb = ClipboardHelper.GetDataObject ( PerfomanceLevel.Handled );
            } catch ( Exception ) {
                return;
            }

            // The args carry both the rich-text flag and the raw data object, so handlers of the
            // pasting hook can inspect the data and set CanPaste.
            TextEditorPastingEventArgs arg = new TextEditorPastingEventArgs ( isRichText, cb );
            this.textArea.OnPasting ( arg );
            // When a pasting handler sets CanPaste to false, nothing is inserted and the selection
            // is left as it was.
            if ( !arg.CanPaste ) {
                return;
            }

            // The WinForms data object is wrapped in DataObjectAdapter before it is handed to the
            // paste helper.
            TextHelperInner.PasteText ( this.textArea, new DataObjectAdapter ( cb ), isRichText );
            this.textArea.DocumentManager.ClearSelection ();
        }

        #endregion

        #region Cut & Copy

        /// <summary>
        /// The clipboard is filled from the selection before the selected segment is replaced with
        /// an empty string; reversing the order would copy a selection that no longer has any text.
        /// </summary>
        private void OnCut ( object sender, ExecutedRoutedEventArgs e ) {
            // Places the data object on the system clipboard through the WPF Clipboard class.
            Clipboard.SetDataObject ( DataObjectHelper.CreateDataObjectFromSelection ( this.textArea ) );
            this.textArea.DocumentManager.EditChar ( this.textArea.DocumentManager.Selection.ToSegment (), string.Empty );
            this.textArea.DocumentManager.ClearSelection ();
        }

        /// <summary>
        /// Copy only places the selection on the clipboard and leaves the document and selection
        /// unchanged.
        /// </summary>
        private void OnCopy ( object sender, ExecutedRoutedEventArgs e ) {
            Clipboard.SetDataObject ( DataObjectHelper.CreateDataObjectFromSelection ( this.textArea ) );
        }

        #endregion

        /// <summary>
        /// Runs for Ctrl+Enter and Shift+Enter and only when the text area has keyboard focus.
        /// </summary>
        private void OnEnter ( object sender, ExecutedRoutedEventArgs e ) {
            if ( !this.textArea.IsKeyboardFocused ) {
                return;
            }

            // Inserts Environment.NewLine, which is "\r\n" on Windows, through the same EditChar
            // path used for typed text.
            this.textArea.DocumentManager.EditChar ( Environment.NewLine );
            e.Handled = true;
        }

        #region inner

        /// <summary>
        /// Removes the selection when one exists; otherwise it builds a one-character range next to
        /// the caret, deletes that range, and then clears the selection.
        /// </summary>
        private void OnDeleteCharacter ( Boolean isBackspace = true ) {

            ISelection selection = this.textArea.DocumentManager.Selection;
            // 没有选择文本，则按 Backspace 时删除单个字符，否则直接删除选择的字符
            if ( selection.IsEmpty ) {
                // Finds the paragraph holding the caret so its paragraph property can be read.
                ParagraphNode node = this.textArea.DocumentManager.CharsManager.ParagraphTree.GetParagraphNodeByCaretOffset ( this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset );
                // The property lookup uses the node's ParagraphNumber minus one, so paragraph
                // number 3 reads the property at 2.
                ParagraphProperty prop = this.textArea.DocumentManager.PropertyManager.GetParagraphProperty ( node.ParagraphNumber - 1 );

                CaretOffset caretOffset;
                if ( isBackspace ) {
                    bool hasMarker = prop.MarkerProperty != null &&
                                     !prop.MarkerProperty.IsEmpty ();
                    // Backspace at the start of a paragraph with a non-empty marker uses the
                    // current offset for both ends, so the range is empty and does not reach into
                    // the previous paragraph.
                    if ( hasMarker && this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset.IsAtParagraphStart ) {
                        caretOffset = this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset;
                    } else {
                        caretOffset = CaretNavigationHelper.GetPrevCharacterCaretOffset ( this.textArea );
                    }
                } else {
                    // Forward delete covers from the current caret to the next character offset.
                    caretOffset = CaretNavigationHelper.GetNextCharacterCaretOffset ( this.textArea );
                }

                // The caret offset can be either the start or the end of this Selection, depending
                // on the key; the range is built with ToSegment below.
                selection = new Selection ( caretOffset, this.textArea.DocumentManager.CaretInfo.CurrentCaretOffset );
            }
            // A selected range and a built one are both removed by replacing them with an empty
            // string.
            this.textArea.DocumentManager.EditChar ( selection.ToSegment (), string.Empty );
            this.textArea.DocumentManager.ClearSelection ();
        }

        #endregion

        #region CanExecute

        /// <summary>
        /// Cut is enabled only when the current feature set has CutReadOnlyFeature and the
        /// selection is not empty.
        /// </summary>
        private void CanCut ( object sender, CanExecuteRoutedEventArgs e ) {
            e.CanExecute = this.textArea.DocumentManager.CurrentFeature.HasFeature ( Features.CutReadOnlyFeature ) &&
                           !this.textArea.DocumentManager.Selection.IsEmpty;

            e.Handled = true;
        }

        /// <summary>
        /// Copy uses the same rule with CopyReadOnlyFeature: the flag must be set and the selection
        /// must be non-empty.
        /// </summary>
        private void CanCopy ( object sender, CanExecuteRoutedEventArgs e ) {
            e.CanExecute = this.textArea.DocumentManager.CurrentFeature.HasFeature ( Features.CopyReadOnlyFeature ) &&
                           !this.textArea.DocumentManager.Selection.IsEmpty;
            e.Handled = true;
        }

        /// <summary>
        /// Paste depends only on PasteReadOnlyFeature, not on the selection, because pasting also
        /// works at a plain caret.
        /// </summary>
        private void CanPaste ( object sender, CanExecuteRoutedEventArgs e ) {
            e.CanExecute = this.textArea.DocumentManager.CurrentFeature.HasFeature ( Features.PasteReadOnlyFeature );
            e.Handled = true;
        }

        #endregion
    }
}
