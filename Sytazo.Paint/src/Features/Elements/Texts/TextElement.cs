/*
 * Hosts an editable rich-text box on the canvas and keeps the element's bounds in step with the
 * text's laid-out size. Document-size, arrangement and bounds events feed into UpdateBounds and
 * EnsureEnoughTextEditorSize, which grow or move the element around the editor, keeping a fixed
 * 10-unit margin on every side. The transform callbacks switch the editor's auto-sizing and
 * alignment for the duration of a drag, then reflow the text to the final box. The inSizeUpdating
 * flag marks bounds writes that come from this class, so OnBoundsChanged does not react to them.
 * Selection, tapping and key input move the element into and out of edit mode, and GetSaveInfo and
 * SetSaveInfo persist size, brushes, border and rich text.
 */
using Sytazo.Diagnostics.Trace;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.GeometryMath;
using Sytazo.Paint.Framework.Input;
using Sytazo.Paint.Framework.Elements;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Layout;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Elements.Texts
{
    public class TextElement : Element, ISavable<TextSaveInfo>, ISavable, ISelectionSensitive, ICustomPaintTextEditor,
        IPaintTextEditors, ITransformSensitive, ISelectionTapping, ISelectionKeyboardSensitive, IMask, IElementSaveInfo
    {
        /// <summary>
        /// Tags used to build TextElementTracer in the constructor.
        /// </summary>
        public static readonly string[] TextTracerTags = { "文本", "文本元素" };

        /// <summary>
        /// Bound to the dotted border's Visibility in InitializeComponentManul; EnterEdit,
        /// QuitEdit, Selected and the document-change handler set it.
        /// </summary>
        public static readonly DependencyProperty SolidBorderVisibilityProperty = DependencyProperty.Register(
            "SolidBorderVisibility", typeof(Visibility), typeof(TextElement),
            new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty DottedBorderVisibilityProperty = DependencyProperty.Register(
            "DottedBorderVisibility", typeof(Visibility), typeof(TextElement),
            new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill", typeof(Brush), typeof(TextElement), new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register(
            "BorderBrush", typeof(Brush), typeof(TextElement),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register(
            "BorderThickness", typeof(double), typeof(TextElement),
            new PropertyMetadata(default(double)));

        /// <summary>
        /// Changes run OnBorderTypeChanged, which zeroes BorderThickness when the type becomes
        /// None.
        /// </summary>
        public static readonly DependencyProperty BorderTypeProperty = DependencyProperty.Register(
            "BorderType", typeof(BorderType), typeof(TextElement),
            new PropertyMetadata(default(BorderType),new PropertyChangedCallback(OnBorderTypeChanged)));

        public event EventHandler<EventArgs> EnterEditing;

        public event EventHandler<EventArgs> QuitEditing;

        /// <summary>
        /// Tolerance used by OnBoundsChanged when comparing old and new sizes, so changes smaller
        /// than 0.1 in either dimension do not re-size the editor.
        /// </summary>
        private const double MinResetValue = 0.1;

        /// <summary>
        /// Set by Selected and cleared by Unselected; EnterEdit, Tapped and the dotted-border rules
        /// read it.
        /// </summary>
        private bool isSelected;
        private bool isLoaded;
        /// <summary>
        /// True between TransformStarted and TransformCompleted; while set, OnBoundsChanged only
        /// records the new size in groupNewSize instead of re-sizing the editor.
        /// </summary>
        private bool renderTransformInProgress;
        private PaintTextEditor paintTextEditor;
        private Rectangle dottedBorder;
        /// <summary>
        /// Pending arrangement switch recorded by OnArrangingTypeChanged and consumed, then
        /// cleared, by the next DocumentSizeChanged.
        /// </summary>
        private ValueChangedRoutedEventArgs<ArrangingType> arrangingChangedValueChangedArgs;
        /// <summary>
        /// Guard set around bounds writes made by this class (UpdateBounds, the arrangement swap,
        /// TransformCompleted), so OnBoundsChanged returns early instead of resetting the editor to
        /// manual sizing.
        /// </summary>
        private bool inSizeUpdating;
        /// <summary>
        /// Bounds size captured by OnBoundsChanged during a transform; TransformCompleted skips all
        /// reflow while it still holds the default Size.
        /// </summary>
        private Size groupNewSize;
        private Size oldSize;
        private Size groupOldSize;
        /// <summary>
        /// Makes DocumentSizeChanged return at once while TransformForUniformScale rescales the
        /// font, so the resulting reflow does not change the bounds.
        /// </summary>
        private bool isUniformScaling;
        /// <summary>
        /// Snapshot from GetElementSaveInfo taken when a transform starts; it is the "before" state
        /// of the undo operation built in TransformForUniformScale.
        /// </summary>
        private ElementSaveInfo oldSaveInfo;
        private TransformBehavior currentBehavior;
        /// <summary>
        /// Bounds at transform start; the adapters use its right, bottom and centre to anchor the
        /// opposite edge of the dragged handle.
        /// </summary>
        private Rect myOldRect;
        /// <summary>
        /// Editor alignments saved in TransformStarted and restored in TransformCompleted.
        /// </summary>
        private HorizontalAlignment horiAlignment;
        private VerticalAlignment vertAlignment;
        /// <summary>
        /// Set when a key press that starts editing is an IME key; OnPreviewKeyRelease then handles
        /// the release and replays the key.
        /// </summary>
        private bool eliminateUndoAnimation;

        /// <summary>
        /// 文本是否为空
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(TextEditor.Text);

        /// <summary>
        /// 10 on every side, so the element is 20 larger than the editor in each dimension; for
        /// example, an element of 200 x 50 holds an editor of 180 x 30.
        /// </summary>
        public Thickness MarginThickness => new Thickness(10);

        #region Constructors

        public TextElement() : this(false)
        {
        }

        #endregion

        #region Properties

        public PaintTextEditor TextEditor { get => paintTextEditor; set => paintTextEditor = value; }

        public Rectangle DottedBorder { get => dottedBorder; set => dottedBorder = value; }

        #endregion

        #region Methods

        /// <summary>
        /// 手工初始化子控件
        /// </summary>
        private void InitializeComponentManul()
        {
            // Element sizes are clamped to 21 elsewhere too (OnBoundsChanged, SetSaveInfo), which
            // matches this minimum.
            MinWidth = 21;
            // A transparent brush, unlike a null background, makes the whole panel area
            // hit-testable in WPF.
            Background = Brushes.Transparent;

            DottedBorder = new Rectangle();
            DottedBorder.Style = null;
            // Dash pattern of 2 units drawn and 4 units of gap, in multiples of the stroke
            // thickness.
            DottedBorder.StrokeDashArray = new DoubleCollection {2, 4};
            DottedBorder.StrokeDashCap = PenLineCap.Square;
            DottedBorder.Visibility = Visibility.Collapsed;
            DottedBorder.SnapsToDevicePixels = true;
            DottedBorder.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
            // Application.Current is null when the element is built outside a running WPF
            // application, so the accent stroke is only looked up when an application exists.
            if (Application.Current != null)
                DottedBorder.Stroke = (Brush) Application.Current.Resources["Paint.Brush.Accent"];
            DottedBorder.StrokeThickness = new BoardDoubleUnit(1.0).DoubleValue;

            // The binding takes over from the Collapsed value set above, so the dotted border
            // follows DottedBorderVisibility, whose default is Visible.
            DottedBorder.SetBinding(VisibilityProperty,
                new Binding() {Source = this, Path = new PropertyPath("DottedBorderVisibility")});


            var textBorder = new TextBorder();
            textBorder.SnapsToDevicePixels = true;
            // The text border only draws; turning off hit testing lets clicks pass through it to
            // the editor beneath.
            textBorder.IsHitTestVisible = false;

            TextEditor = new PaintTextEditor();
            // This margin is the gap that every size calculation in the class adds or subtracts.
            TextEditor.Margin = MarginThickness;
            TextEditor.FocusVisualStyle = null;
            TextEditor.IsExtCharEditSupported = true;
            // Any change in the editor's own size re-runs EnsureEnoughTextEditorSize, so the
            // editor never ends up smaller than its content.
            TextEditor.SizeChanged += TextEditorOnSizeChanged;

            // Children are added in z-order: dotted border at the back, then the text border, with
            // the editor on top so it receives input.
            Children.Add(DottedBorder);
            Children.Add(textBorder);

            Children.Add(TextEditor);
        }

        /// <summary>
        /// Constant flags exposed through IsSupportPropertyFeedback and IsContextMenuExtendable.
        /// </summary>
        private readonly bool _isSupportPropertyFeedback=true;

        private readonly bool _isContextMenuExtendable=true;

        #endregion

        /// <summary>
        /// Builds the children before the features and events below are wired, because each of
        /// those steps reads TextEditor.
        /// </summary>
        public TextElement(bool isEditable)
        {
            TextElementTracer = Tracer.BuildLogTracer(TextTracerTags);

            InitializeComponentManul();

            // Marks the hyperlink hover feature and the open-hyperlink context menu feature as
            // exclusive on the editor.
            TextEditor.CurrentFeature.Exclusive(Sytazo.Windows.TextEditorPlus.Document.Features.HyperlinkMouseHot,
                Sytazo.Windows.TextEditorPlus.Document.Features.ContextMenuOpenHyperlink);

            // The element-level flag decides, on the first Loaded, whether editing starts; the
            // editor flag decides whether input is accepted right now.
            this.IsEditable = isEditable;
            TextEditor.IsEditable = isEditable;

            Loaded += TextElement_Loaded;

            BoundsChanged += OnBoundsChanged;
            // These editor events drive all later bounds updates: document size changes reflow the
            // bounds, and arrangement changes are recorded for the next size change.
            TextEditor.DocumentSizeChanged += DocumentSizeChanged;
            TextEditor.MouseRightButtonDown += TextElement_MouseRightButtonDown;
            TextEditor.ArrangingTypeChanged += OnArrangingTypeChanged;
            TextEditor.DocumentChanged += TextEditorOnDocumentChanged;

            // Obtained once and exposed through ElementSaveInfoProvider.
            _elementSaveInfoProvider = this.GetElementSaveInfoProvider();
        }

        public ILogTracer TextElementTracer { get; }

        /// <summary>
        /// Typing into or clearing the document switches the dotted placeholder border on or off.
        /// </summary>
        private void TextEditorOnDocumentChanged(object sender, CharChangeRoutedEventArgs e)
        {
            UpdateDottedBorderVisibility();
        }

        /// <summary>
        /// Triggers when this control has finished loading in the visual tree.
        /// </summary>
        private void TextElement_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first load of an editable element enters edit mode; every later load, and
            // every load of a non-editable element, quits editing.
            if (IsEditable && !isLoaded)
            {
                EnterEdit();
            }
            else
            {
                QuitEdit();
            }

            isLoaded = true;

            // When a placeholder is present, the dotted border is left as it is; otherwise it
            // shows only for an empty, unselected element.
            if (!this.ContainsPlaceholder())
            {
                DottedBorderVisibility = TextEditor.CharCount < 1 && !isSelected ? Visibility.Visible : Visibility.Collapsed;
            }

            // Grows the editor and element if the loaded text needs more room than the current
            // size.
            EnsureEnoughTextEditorSize();
        }

        private void OnArrangingTypeChanged(object sender, ValueChangedRoutedEventArgs<ArrangingType> args)
        {
            // Only switches that involve horizontal text are recorded, and only once the editor is
            // loaded; switches between non-horizontal arrangements leave the pending args
            // untouched.
            if (!TextEditor.IsLoaded ||
                args.NewValue != ArrangingType.Horizontal && args.OldValue != ArrangingType.Horizontal)
                return;
            arrangingChangedValueChangedArgs = args;
        }

        /// <summary>
        /// Runs after the editor lays out its document with a new size. It first applies any
        /// pending arrangement switch, then, in manual sizing, decides whether to move to auto
        /// height or enlarge the editor, and finally grows the editor and updates the bounds to fit
        /// the new size.
        /// </summary>
        private void DocumentSizeChanged(object sender, ValueChangedRoutedEventArgs<Size> args)
        {
            if (isUniformScaling)
            {
                return;
            }
            // When the arrangement has just switched, the box is turned 90 degrees: in manual or
            // height mode width and height are swapped, and in full auto mode the size is taken
            // from the document plus margins.
            if (IsDocumentSizeChangedFromArrangingChanged(arrangingChangedValueChangedArgs))
            {
                // Taken before the size change so the right edge can be kept fixed below.
                var oldBounds = Bounds;
                inSizeUpdating = true;
                if (TextEditor.SizeToContent == SizeToContent.Manual ||
                    TextEditor.SizeToContent == SizeToContent.Height)
                {
                    // For example, a 300 x 80 horizontal box becomes 80 x 300 when the text turns
                    // vertical.
                    Size = new Size(Height, Width);
                }
                else if (TextEditor.SizeToContent == SizeToContent.WidthAndHeight)
                {
                    Size = new Size(args.NewValue.Width + MarginThickness.Left + MarginThickness.Right,
                        args.NewValue.Height + MarginThickness.Top + MarginThickness.Bottom);
                }

                // For a horizontal–vertical switch in either direction the right edge stays put:
                // with old bounds X = 100 and width 200 (right edge 300) and a new width of 80, X
                // becomes 220.
                if ((arrangingChangedValueChangedArgs.OldValue == ArrangingType.Horizontal &&
                     arrangingChangedValueChangedArgs.NewValue == ArrangingType.Vertical) ||
                    (arrangingChangedValueChangedArgs.OldValue == ArrangingType.Vertical &&
                     arrangingChangedValueChangedArgs.NewValue == ArrangingType.Horizontal))
                    Location = new Point(oldBounds.Right - Width, Location.Y);
                // Clearing the args makes the swap apply only to the first size change after a
                // switch.
                arrangingChangedValueChangedArgs = null;
                // Cleared here, so later Size and Bounds writes in this handler are handled by
                // OnBoundsChanged again, until UpdateBounds sets the guard once more.
                inSizeUpdating = false;
            }

            //如果宽度绑定数据变化，那高度必定变化，故不用考虑宽高比不变情况
            if (TextEditor.SizeToContent == SizeToContent.Manual)
            {
                //竖排改变高度
                if (TextEditor.ArrangingType == ArrangingType.Horizontal)
                {
                    // Horizontal text whose laid-out height plus margins is taller than the box
                    // switches to auto height, so the box grows downward with the text.
                    if (args.NewValue.Height + MarginThickness.Top + MarginThickness.Bottom > Bounds.Height)
                    {
                        // This is skipped on the first layout, when the old size is still the
                        // default, and for an empty document, so loading or clearing the text
                        // keeps the manual height.
                        if (!args.OldValue.Equals(default(Size)) && TextEditor.CharCount != 0)
                        {
                            TextEditor.SizeToContent = SizeToContent.Height;
                        }
                    }
                }

                //从后面变大导致换行了
                if (TextEditor.ArrangingType != ArrangingType.Horizontal)
                {
                    // For non-horizontal text the lines stack across the width, so an overflow in
                    // width also switches to auto height.
                    if (args.NewValue.Width + MarginThickness.Left + MarginThickness.Right > Bounds.Width)
                    {
                        if (!args.OldValue.Equals(default(Size)))
                        {
                            TextEditor.SizeToContent = SizeToContent.Height;
                        }
                    }
                }

                //从前面变小导致文本区域需要发生变化
                if (TextEditor.ArrangingType == ArrangingType.Horizontal)
                {
                    // Horizontal text wider than the box, for example from an enlarged glyph,
                    // enlarges the editor to the reported width; EnsureEnoughTextEditorSize only
                    // grows sizes, never shrinks them.
                    if (args.NewValue.Width + MarginThickness.Left + MarginThickness.Right > Bounds.Width)
                    {
                        if (!args.OldValue.Equals(default(Size)))
                        {
                            EnsureEnoughTextEditorSize(args.NewValue.Width);
                        }
                    }
                }


                //从前面变小导致文本区域需要发生变化
                if (TextEditor.ArrangingType != ArrangingType.Horizontal)
                {
                    // For non-horizontal text the height is the line length, so the reported
                    // height is passed as the width to check and the vertical path compares it
                    // against the editor height.
                    if (args.NewValue.Height + MarginThickness.Top + MarginThickness.Bottom > Bounds.Height)
                    {
                        if (!args.OldValue.Equals(default(Size)))
                        {
                            EnsureEnoughTextEditorSize(args.NewValue.Height);
                        }
                    }
                }
            }

            // Re-checks with the computed minimum width, because the checks above can leave the
            // editor smaller than the content's minimum.
            EnsureEnoughTextEditorSize();

            // Moves and resizes the element to the new document size according to the editor's
            // current sizing mode.
            UpdateBounds(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Returns true only when args are pending and the switch had Horizontal on at least one
        /// side; OnArrangingTypeChanged already filters on the same rule.
        /// </summary>
        private bool IsDocumentSizeChangedFromArrangingChanged(ValueChangedRoutedEventArgs<ArrangingType> args)
        {
            if (args == null)
            {
                return false;
            }

            if (args.OldValue != ArrangingType.Horizontal && args.NewValue != ArrangingType.Horizontal)
            {
                return false;
            }

            return true;
        }

        private void TextElement_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
     
        }

        /// <summary>
        /// Editor size changes come from the layout system and from this class's own writes; both
        /// re-check that the content still fits.
        /// </summary>
        private void TextEditorOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            EnsureEnoughTextEditorSize();
        }

        /// <summary>
        /// A tap only enters editing when this element, or the top group that contains it, is
        /// selected; otherwise the tap is ignored.
        /// </summary>
        public void Tapped(ModeInputEventArgs e)
        {
            if (!isSelected)
            {
                var group = this.TopGroupElement() as GroupElementBase;
                if (group?.GetIsSelected() != true)
                {
                    return;
                }
            }

            var slide = Slide.GetSlide(this);
            if (slide == null)
            {
                throw new InvalidOperationException("TextElement was not added to the Slide");
            }

            // The tap position comes in slide coordinates and is converted to the editor's
            // coordinates before the caret is placed there.
            var p = slide.TranslatePoint(e.Position, TextEditor);
            TextEditor.SetCaretOffsetToPosition(p);
            EnterEdit();
        }

        public void Selected()
        {
            // Selection hides the dotted placeholder border; it comes back through QuitEdit or a
            // document change once the element is unselected and empty.
            DottedBorderVisibility = Visibility.Collapsed;
            isSelected = true;
        }

        public void Unselected()
        {
            isSelected = false;
            // Deselection always ends editing, which also restores the solid border.
            QuitEdit();
        }

        /// <summary>
        /// 当元素发生变化时，重新调整父控件大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            // Responds to bounds changes made from outside, such as a drag or a property edit, by
            // sizing the editor to fit. Writes made by this class set inSizeUpdating and are
            // ignored here.
            var newBounds = e.NewValue;
            if (inSizeUpdating)
                return;
            // During a transform the size is only recorded, and only when TransformStarted has
            // captured a non-default old size; TransformCompleted does the real reflow from it.
            if (renderTransformInProgress)
            {
                if (!oldSize.Equals(default(Size)))
                {
                    groupNewSize = newBounds.Size;
                }
            }

            // The do/while(false) loop lets the transform case leave with break instead of nesting
            // the resize code.
            do
            {
                if (renderTransformInProgress)
                {
                    break;
                }

                // A size change of more than 0.1 in either dimension sets the element to at least
                // 21 x 21, gives the editor that size minus margins (for example, 200 x 50 gives
                // 180 x 30), and turns off auto-sizing so the text reflows into the given box.
                if (!Nearly.Equals(e.OldValue.Size, e.NewValue.Size, MinResetValue))
                {
                    Width = Math.Max(e.NewValue.Width, 21);
                    Height = Math.Max(e.NewValue.Height, 21);
                    TextEditor.Width = Width - MarginThickness.Left - MarginThickness.Right;
                    TextEditor.Height = Height - MarginThickness.Top - MarginThickness.Bottom;
                    TextEditor.SizeToContent = SizeToContent.Manual;
                    TextEditor.ForceRedraw();
                }
            } while (false);
        }

        /// <summary>
        /// 不再建议设置 BitmapCache，此方法是空方法，调用将没有任何效果，详见：https://github.com/dotnet/wpf/issues/2158
        /// </summary>
        [Obsolete("不再建议设置 BitmapCache，此方法是空方法，调用将没有任何效果，详见：https://github.com/dotnet/wpf/issues/2158",
            false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateCacheMode(OperationMode operationMode)
        {
        }

        /// <summary>
        /// Prepares for a drag: ends editing, marks the transform in progress, snapshots sizes and
        /// save info, picks the sizing mode for the handle being dragged, and anchors the editor to
        /// the edge opposite that handle.
        /// </summary>
        public void TransformStarted(TransformRoutedEventArgs args)
        {
            var bounds = Bounds;
            groupOldSize = this.TopGroupElement().Bounds.Size;
            oldSize = bounds.Size;
            QuitEdit();

            renderTransformInProgress = true;
            oldSaveInfo = this.GetElementSaveInfo();

            myOldRect = bounds;
            currentBehavior = args.PrimaryBehavior;

            // Horizontal text dragged by a top or bottom handle, or non-horizontal text dragged by
            // a left or right handle, changes the box across its lines, so auto-sizing is turned
            // off and the drag sets that extent.
            if ((IsBottomTransformBehavior(currentBehavior) || IsTopTransformBehavior(currentBehavior)) &&
                TextEditor.ArrangingType == ArrangingType.Horizontal || (IsLeftTransformBehavior(currentBehavior) ||
                                                                         IsRightTransformBehavior(currentBehavior)) &&
                TextEditor.ArrangingType != ArrangingType.Horizontal)
                TextEditor.SizeToContent = SizeToContent.Manual;
            // Grouped by precedence as ScaleLeftCenter, ScaleTopCenter, ScaleRightCenter with horizontal text, or
            // ScaleBottomCenter with vertical text. For these, full auto-sizing is narrowed to Height
            // mode so the dragged extent is not overwritten by the text's own width.
            if (currentBehavior == TransformBehavior.ScaleLeftCenter ||
                (currentBehavior == TransformBehavior.ScaleRightCenter && TextEditor.ArrangingType == ArrangingType.Horizontal ||
                 (currentBehavior == TransformBehavior.ScaleTopCenter ||
                  (currentBehavior == TransformBehavior.ScaleBottomCenter &&
                   TextEditor.ArrangingType != ArrangingType.Horizontal))))
            {
                // Only full auto-sizing is narrowed here; a manual or height-only mode set by the
                // check above is left as it is.
                if (TextEditor.SizeToContent == SizeToContent.WidthAndHeight)
                    TextEditor.SizeToContent = SizeToContent.Height;
            }

            horiAlignment = TextEditor.HorizontalAlignment;
            vertAlignment = TextEditor.VerticalAlignment;
            // The editor is pinned to the side that stays fixed: a left-side handle aligns it
            // right and a top-side handle aligns it bottom, so during the drag the text stays
            // against the edge opposite the moving one.
            TextEditor.HorizontalAlignment = IsLeftTransformBehavior(currentBehavior)
                ? HorizontalAlignment.Right
                : HorizontalAlignment.Left;
            TextEditor.VerticalAlignment = IsTopTransformBehavior(currentBehavior)
                ? VerticalAlignment.Bottom
                : VerticalAlignment.Top;
        }

        /// <summary>
        /// Ends a drag by reflowing the text to the final box and then restoring the alignments
        /// saved in TransformStarted. inSizeUpdating stays set during the reflow, so the Size
        /// writes in the adapters do not reset the editor through OnBoundsChanged.
        /// </summary>
        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            inSizeUpdating = true;
            QuitEdit();

            renderTransformInProgress = false;
            // When no size was recorded during the transform, only the guard and the alignments
            // are restored.
            if (groupNewSize.Equals(default(Size)))
            {
                inSizeUpdating = false;
                TextEditor.HorizontalAlignment = horiAlignment;
                TextEditor.VerticalAlignment = vertAlignment;
                return;
            }

            TransformCompletedAdapter();

            // Grouped elements are redrawn explicitly after the reflow.
            if (this.IsGrouped())
            {
                TextEditor.ForceRedraw();
            }

            inSizeUpdating = false;
            renderTransformInProgress = false;
            TextEditor.HorizontalAlignment = horiAlignment;
            TextEditor.VerticalAlignment = vertAlignment;
        }

        private void TransformCompletedAdapter()
        {
            // Moves, manipulations and rotations keep the layout and need no reflow.
            if (currentBehavior == TransformBehavior.Translate ||
                currentBehavior == TransformBehavior.Manipulate
                || currentBehavior == TransformBehavior.Rotate)
                return;
            // The horizontal path fits the line width and grows the height; the other path fits
            // the line length to the height and grows the width.
            if (TextEditor.ArrangingType == ArrangingType.Horizontal)
                HorizontalTransformAdapter();
            else
                VerticalTransformAdapter();
        }

        /// <summary>
        /// Fits horizontal text to the dragged width. The text area is the element width minus 20,
        /// floored at 1e-05 so the layout call never receives zero. If the longest unbreakable
        /// content is wider, that width is used instead. When the text then needs more height than
        /// the box has, the editor switches to auto height and the box is moved so the edge
        /// opposite the handle stays in place; otherwise the editor simply fills the current
        /// height.
        /// </summary>
        private void HorizontalTransformAdapter()
        {
            Point? resetLocation = null;
            var textAreaWidth = Math.Max(Width - MarginThickness.Left - MarginThickness.Right, 1e-05);
            var hHeight = TextEditor.CalcDocumentHeightWithExactWidth(textAreaWidth);
            var minContentWidth = TextEditor.CalcDocumentMinWidth();

            //目标宽度老是小于内容的宽度
            if (minContentWidth > textAreaWidth)
            {
                textAreaWidth = minContentWidth;
                hHeight = TextEditor.CalcDocumentHeightWithExactWidth(textAreaWidth);
            }

            var newSize = new Size(textAreaWidth + MarginThickness.Left + MarginThickness.Right,
                hHeight + MarginThickness.Top + MarginThickness.Bottom);

            // Example: a box of height 50 whose text needs 60 plus margins 20 equals 80 takes this
            // branch and grows to 80.
            if (Height < hHeight + MarginThickness.Top + MarginThickness.Bottom)
            {
                TextEditor.SizeToContent = SizeToContent.Height;
                TextEditor.Width = textAreaWidth;
                TextEditor.ForceRedraw();
                var bottomThickness = hHeight + MarginThickness.Top + MarginThickness.Bottom;
                // For a bottom handle, the top edge stays at its current location when there is no
                // rotation.
                if (currentBehavior == TransformBehavior.ScaleBottomLeft ||
                    currentBehavior == TransformBehavior.ScaleBottomCenter ||
                    currentBehavior == TransformBehavior.ScaleBottomRight)
                {
                    resetLocation = Location;
                    if (IsRotation())
                    {
                        // With rotation, diffY is half the height change (old 50 and new 80 give
                        // −15), and the old centre is moved by it along the rotated vector, so the
                        // new box keeps the correct edge fixed in rotated space.
                        var diffY = myOldRect.Height / 2d - bottomThickness / 2d;
                        var groupCenter = myOldRect.Center();
                        var rotateVector = GeometryCalculatorExtensions.GetRotateVector(new Vector(0, -1), Rotation);
                        var realCenter = rotateVector * diffY + groupCenter;
                        resetLocation = new Point(realCenter.X - Width / 2d, realCenter.Y - bottomThickness / 2d);
                    }
                }

                if (currentBehavior == TransformBehavior.ScaleTopLeft ||
                    currentBehavior == TransformBehavior.ScaleTopCenter ||
                    currentBehavior == TransformBehavior.ScaleTopRight)
                {
                    // For a top handle, the bottom edge stays fixed: with an old Y of 100 and
                    // height of 50 (bottom 150) and a new height of 80, Y becomes 70.
                    resetLocation = new Point(Location.X, myOldRect.BottomRight.Y - bottomThickness);
                    if (IsRotation())
                    {
                        var diffY = myOldRect.Height / 2d - bottomThickness / 2d;
                        var groupCenter = myOldRect.Center();
                        // Rotating by 180 degrees less points the vector the other way, so for a
                        // top handle the centre moves toward the fixed bottom edge.
                        var rotateVector = GeometryCalculatorExtensions.GetRotateVector(new Vector(0, -1), Rotation - 180);
                        var realCenter = rotateVector * diffY + groupCenter;
                        resetLocation = new Point(realCenter.X - Width / 2d, realCenter.Y - bottomThickness / 2d);
                    }
                }

                if (resetLocation != null)
                {
                    Location = resetLocation.Value;
                }

                // Size is set after Location so the new height applies at the adjusted position.
                Size = newSize;
                return;
            }

            TextEditor.Width = textAreaWidth;
            TextEditor.Height = Math.Max(Height - MarginThickness.Top - MarginThickness.Bottom, 0);
            TextEditor.ForceRedraw();
            // The height is kept as dragged and the width is never set below the minimum content
            // width.
            Size = new Size(Math.Max(newSize.Width, minContentWidth), Math.Max(Height, 0));
        }

        /// <summary>
        /// Mirror of the horizontal adapter for non-horizontal text: the element height minus 20 is
        /// the line length and the layout call returns the width the lines need. If that width is
        /// larger than the box, the editor switches to auto height and, for left-side handles, the
        /// right edge stays fixed; otherwise the editor fills the current width.
        /// </summary>
        private void VerticalTransformAdapter()
        {
            var textAreaHeight = Math.Max(Height - MarginThickness.Top - MarginThickness.Bottom, 1e-05);

            // The 0.1 added to the line length matches MinResetValue.
            var textAreaMin = textAreaHeight + 0.1;
            // The editor's height-for-width calculation is used here with the line length as
            // input, so its result is the width of the stacked lines.
            var wWidth = TextEditor.CalcDocumentHeightWithExactWidth(textAreaMin);
            var minContentWidth = TextEditor.CalcDocumentMinWidth();

            if (minContentWidth > textAreaMin)
            {
                textAreaMin = minContentWidth;
                wWidth = TextEditor.CalcDocumentHeightWithExactWidth(textAreaMin);
            }

            var newSize = new Size(wWidth + MarginThickness.Left + MarginThickness.Right,
                textAreaMin + MarginThickness.Top + MarginThickness.Bottom);

            //因为排版过后的宽高很可能与原始的尺寸并不相同，那么此时的变动需要通过设置自动变换尺寸来实现。
            if (Width < wWidth + MarginThickness.Left + MarginThickness.Right)
            {
                TextEditor.SizeToContent = SizeToContent.Height;
                TextEditor.Height = textAreaMin;

                var resetWidth = wWidth + MarginThickness.Left + MarginThickness.Right;

                var resetX = Location.X;
                var resetY = Location.Y;
                if (currentBehavior == TransformBehavior.ScaleTopLeft
                    || currentBehavior == TransformBehavior.ScaleLeftCenter ||
                    currentBehavior == TransformBehavior.ScaleBottomLeft)
                {
                    // For a left handle, the right edge stays fixed: with an old X of 100 and
                    // width of 60 (right 160) and a needed width of 90, X becomes 70.
                    resetX = myOldRect.Right - resetWidth;
                    if (IsRotation())
                    {
                        // Same centre shift as the horizontal adapter, using half the width change
                        // instead of the height change.
                        var diffY = myOldRect.Width / 2d - resetWidth / 2d;
                        var groupCenter = myOldRect.Center();
                        var rotateVector = GeometryCalculatorExtensions.GetRotateVector(new Vector(0, -1), Rotation - 180);
                        var realCenter = rotateVector * diffY + groupCenter;
                        resetX = realCenter.X - resetWidth / 2d;
                        resetY = realCenter.Y - Height / 2d;
                    }
                }

                Location = new Point(resetX, resetY);
                Size = newSize;
                return;
            }

            TextEditor.Width = Math.Max(Width - MarginThickness.Left - MarginThickness.Right, 0);
            TextEditor.Height = textAreaMin;
            TextEditor.ForceRedraw();
            // The height is not set below the minimum content extent plus the vertical margins.
            Size = new Size(Math.Max(Width, 0), Math.Max(newSize.Height, minContentWidth + MarginThickness.Top + MarginThickness.Bottom));
        }

        /// <summary>
        /// 当变换为等比方式时的适配
        /// </summary>
        private void TransformForUniformScale(Size groupNewSize)
        {
            // Scales width, height and font by the ratio of new to old group width: a group going
            // from 200 to 300 wide gives 1.5, so a 100 x 40 element becomes 150 x 60, each clamped
            // to at least 20. An undo operation from oldSaveInfo to the current state is then
            // recorded.
            isUniformScaling = true;
            var ratio = groupNewSize.Width / groupOldSize.Width;
            var newTextElementWidth = Width * ratio;
            var newTextElementHeight = Height * ratio;

            Width = Math.Max(newTextElementWidth, 20);
            Height = Math.Max(newTextElementHeight, 20);

            TextEditor.ScaleFontSize(ratio);
            Size = this.groupNewSize;

            UpdateBounds(TextEditor.DocumentSize, TextEditor.DocumentSize);

            var operation = new ElementsDeltaOperation(Slide.GetSlide(this), this, oldSaveInfo,
                this.GetElementSaveInfo());
            Board.GetUndoRedoProvider(Slide.GetSlide(this)).Insert(operation);
            isUniformScaling = false;
        }

        /// <summary>
        /// 进入编辑模式
        /// </summary>
        private void EnterEdit()
        {
            TextElementTracer.Debug("进入编辑");

            // Without the edit feature the method returns before any state changes, so no event is
            // raised.
            if (!TextEditor.CurrentFeature.HasFeature(Sytazo.Windows.TextEditorPlus.Document.Features.EditFeature))
            {
                TextElementTracer.Debug("因为当前没有开启文本编辑功能，所以文本没能进入编辑");
                return;
            }

            if (!isSelected)
            {
                TextElementTracer.Debug("进入编辑时自动选择元素");
                // Editing requires selection; Selected then hides the dotted border.
                this.Select();
            }

            // The order matters: the caret type and editability are set before focus moves to the
            // text area, so the focused editor accepts input at once.
            TextEditor.CaretOperator.SetCaretType(CaretType.Editive);
            TextEditor.IsEditable = true;
            TextEditor.TextArea.Focus();
            SolidBorderVisibility = Visibility.Collapsed;
            DottedBorderVisibility = Visibility.Collapsed;

            TextElementTracer.Debug("已经进入编辑，触发EnterEditing事件");

            EnterEditing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 退出编辑模式
        /// </summary>
        public void QuitEdit()
        {
            TextElementTracer.Debug("退出编辑");

            // Clearing the selection first means no text stays highlighted in the read-only state.
            TextEditor.ClearSelection();
            TextEditor.IsEditable = false;
            SolidBorderVisibility = Visibility.Visible;

            // Only an unselected element without a placeholder shows the dotted border, and only
            // when it has no characters.
            if (!isSelected && !this.ContainsPlaceholder())
            {
                DottedBorderVisibility = TextEditor.CharCount < 1 ? Visibility.Visible : Visibility.Collapsed;
            }

            QuitEditing?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateDottedBorderVisibility()
        {
            // The same rule as in QuitEdit, without the placeholder check.
            DottedBorderVisibility = TextEditor.CharCount < 1 && !isSelected
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        #region Save & Restore

        private IElementSaveInfoProvider _elementSaveInfoProvider;
        public IElementSaveInfoProvider ElementSaveInfoProvider => _elementSaveInfoProvider;

        /// <summary>
        /// Saves the current bounds size, not the editor size, so the margins are included; the
        /// brushes are converted to the storage brush type by explicit cast.
        /// </summary>
        public TextSaveInfo GetSaveInfo()
        {
            var bounds= Bounds;
            var textSaveInfo=new TextSaveInfo()
            {
                Width = bounds.Width,
                Height = bounds.Height,
                Fill = (Sytazo.Storage.Standard.Brush) Fill,
                BorderBrush = (Sytazo.Storage.Standard.Brush) this.BorderBrush,
                BorderThickness = this.BorderThickness,
                BorderType = this.BorderType,
                RichText = TextEditor.GetRichText(),
            };

            return textSaveInfo;
        }

        /// <summary>
        /// Restores a saved state with undo recording turned off, so the restore itself does not
        /// become an undo step; the finally block turns it back on even if a step throws.
        /// </summary>
        public void SetSaveInfo(TextSaveInfo saveInfo)
        {
            try
            {
                TextEditor.IsUndoRedoEnabled = false;
                // The arrangement is set before the sizes and the text, so the rich text is laid
                // out in the saved direction.
                if (saveInfo.RichText != null)
                    TextEditor.ArrangingType = saveInfo.RichText.ArrangingType;
                // The saved size is clamped to the 21 minimum, and the editor gets that size minus
                // the 10-unit margins.
                Width = Math.Max(saveInfo.Width, 21);
                Height = Math.Max(saveInfo.Height, 21);
                Fill = (Brush) saveInfo.Fill;
                BorderBrush = (Brush) saveInfo.BorderBrush;
                BorderThickness = saveInfo.BorderThickness;
                BorderType = saveInfo.BorderType;

                TextEditor.Width = Width - MarginThickness.Left - MarginThickness.Right;
                TextEditor.Height = Height - MarginThickness.Top - MarginThickness.Bottom;
                if (saveInfo.RichText != null)
                    TextEditor.SetRichText(saveInfo.RichText, true);
            }
            finally
            {
                TextEditor.IsUndoRedoEnabled = true;
            }
        }

        #endregion


        public Visibility SolidBorderVisibility
        {
            get => (Visibility) GetValue(SolidBorderVisibilityProperty);
            set => SetValue(SolidBorderVisibilityProperty, value);
        }

        public Visibility DottedBorderVisibility
        {
            get => (Visibility) GetValue(DottedBorderVisibilityProperty);
            set => SetValue(DottedBorderVisibilityProperty, value);
        }

        public Brush Fill
        {
            get => (Brush) GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        public Brush BorderBrush
        {
            get => (Brush) GetValue(BorderBrushProperty);
            set => SetValue(BorderBrushProperty, value);
        }

        public double BorderThickness
        {
            get => (double) GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public BorderType BorderType
        {
            get => (BorderType) GetValue(BorderTypeProperty);
            set => SetValue(BorderTypeProperty, value);
        }

        private static void OnBorderTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // None forces thickness 0. Other types keep the current thickness.
            if (d is TextElement text && text.BorderType is BorderType.None)
                text.BorderThickness = 0;
        }


        /// <summary>
        /// Escape without modifiers quits editing. Other keys are ignored unless they are in
        /// ValidKeys and Ctrl is not held alone. A valid key while the element is not editable
        /// moves the caret to the end of the document and starts editing there.
        /// </summary>
        public void OnPreviewKeyPress(KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !e.IsRepeat && Keyboard.Modifiers == ModifierKeys.None && TextEditor.IsEditable)
            {
                QuitEdit();
            }

            // Reset on every press so a flag left from an earlier IME press cannot affect this
            // key's release.
            eliminateUndoAnimation = false;

            if (!ValidKeys.Contains(e.Key)) return;
            if (Keyboard.Modifiers == ModifierKeys.Control) return;

            if (!TextEditor.IsEditable)
            {
                TextEditor.SetCaretOffsetToDocumentEnd();
                EnterEdit();

                // For an IME key the press is marked handled and the flag is set, so the matching
                // release is replayed in OnPreviewKeyRelease.
                if (e.Key is Key.ImeProcessed)
                {
                    e.Handled = true;

                    eliminateUndoAnimation = true;
                }
            }
        }

        public void OnKeyPress(KeyEventArgs e)
        {
        }

        public void OnKeyRelease(KeyEventArgs e)
        {
        }

        public void OnPreviewKeyRelease(KeyEventArgs e)
        {
            // When the preceding press started editing through an IME key, the release is handled
            // here and the key is sent again as a simulated press and release, now that the editor
            // has focus.
            if (eliminateUndoAnimation)
            {
                eliminateUndoAnimation = false;
                e.Handled = true;
                SimulatedKeyboard.KeyDown(e.Key);
                SimulatedKeyboard.KeyUp(e.Key);
            }
        }

        public IReadOnlyList<PaintTextEditor> GetContainsTextEditors()
        {
            // This element holds exactly one editor.
            return new[] {TextEditor};
        }

        public IReadOnlyList<PaintTextEditor> GetSelectedTextEditors()
        {
            // Returns an empty array, not null, when the element is not selected.
            if (this.GetIsSelected())
                return new[] {TextEditor};
            return new PaintTextEditor[] { };
        }

        /// <summary>
        /// Dispatches on the arrangement and sets inSizeUpdating so the resulting Bounds writes are
        /// not handled by OnBoundsChanged.
        /// </summary>
        private void UpdateBounds(Size oldValue, Size newValue)
        {
            inSizeUpdating = true;
            if (TextEditor.ArrangingType == ArrangingType.Horizontal)
                UpdateHorizontalBounds(oldValue, newValue);
            else
                UpdateVerticalBounds(oldValue, newValue);
            inSizeUpdating = false;
        }

        /// <summary>
        /// 垂直方向放大改变大小
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private void UpdateVerticalBounds(Size oldValue, Size newValue)
        {
            var bounds = Bounds;
            var newLocation = Bounds.Location;
            if (TextEditor.ArrangingType == ArrangingType.Horizontal)
                newLocation = new Point(Bounds.Right - newValue.Width - MarginThickness.Left - MarginThickness.Right,
                    Location.Y);
            // Height mode follows the document width along the lines and only grows the height;
            // WidthAndHeight places the box by paragraph alignment; Manual and Width leave the
            // bounds alone; any other value throws.
            switch (TextEditor.SizeToContent)
            {
                case SizeToContent.Height:
                {
                    Bounds = new Rect(newLocation,
                        new Size(newValue.Width + MarginThickness.Left + MarginThickness.Right,
                            Math.Max(bounds.Height, newValue.Height + MarginThickness.Top + MarginThickness.Bottom)));
                    break;
                }
                case SizeToContent.WidthAndHeight:
                {
                    var innerSize = new Size(newValue.Width + MarginThickness.Left + MarginThickness.Right,
                        newValue.Height + MarginThickness.Top + MarginThickness.Bottom);
                    switch (TextEditor.CurrentParagraphProperty.TextAlignment)
                    {
                        case TextAlignment.Justify:
                            break;
                        case TextAlignment.Left:
                        {
                            Bounds = new Rect(newLocation, innerSize);
                            break;
                        }
                        case TextAlignment.Right:
                        {
                            // Right alignment keeps the bottom edge fixed, because in this
                            // arrangement the line runs along the height.
                            newLocation.Y = bounds.Bottom - newValue.Height - MarginThickness.Top - MarginThickness.Bottom;

                            Bounds = new Rect(newLocation, innerSize);
                            break;
                        }
                        case TextAlignment.Center:
                        {
                            // Centre alignment moves the top up by half the height growth: growing
                            // from 100 to 140 moves it up by 20. On the first layout, when the old
                            // height is about 0, the top is left alone.
                            if (oldValue.Height > 1e-05)
                            {
                                var widthDiff = newValue.Height - oldValue.Height;
                                newLocation.Y = Bounds.Top - widthDiff / 2.0;
                            }

                            Bounds = new Rect(newLocation, innerSize);
                            break;
                        }
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
                case SizeToContent.Manual:
                case SizeToContent.Width:
                    break;
            }
        }

        private void UpdateHorizontalBounds(Size oldValue, Size newValue)
        {
            // Height mode keeps the wider of the current width and the content width and lets the
            // height follow the content; WidthAndHeight places the box by paragraph alignment;
            // Manual and Width leave the bounds alone.
            var bounds = Bounds;

            switch (TextEditor.SizeToContent)
            {
                case SizeToContent.Height:
                {
                    var resetLocation = bounds.Location;
                    // For a rotated, loaded editor, the top moves up by half the height growth so
                    // the box grows evenly about its centre; growth of 20 moves Y up by 10.
                    if (IsRotation() && TextEditor.IsLoaded)
                    {
                        resetLocation = new Point(resetLocation.X,
                            resetLocation.Y - (newValue.Height - oldValue.Height) / 2);
                    }

                    Bounds = new Rect(resetLocation,
                        new Size(Math.Max(bounds.Width, newValue.Width + MarginThickness.Left + MarginThickness.Right),
                            newValue.Height + MarginThickness.Top + MarginThickness.Bottom));
                    break;
                }
                case SizeToContent.WidthAndHeight:
                {
                    var newSize = new Size(newValue.Width + MarginThickness.Left + MarginThickness.Right,
                        newValue.Height + MarginThickness.Top + MarginThickness.Bottom);
                    var resetLocation = bounds.Location;
                    switch (TextEditor.CurrentParagraphProperty.TextAlignment)
                    {
                        // Justify leaves the bounds unchanged in full auto mode.
                        case TextAlignment.Justify:
                            break;
                        case TextAlignment.Left:
                        {
                            // Left alignment keeps the left edge fixed unless the element is
                            // rotated, in which case both axes move by half the growth so the
                            // centre stays still.
                            if (IsRotation() && TextEditor.IsLoaded)
                            {
                                resetLocation = new Point(resetLocation.X - (newValue.Width - oldValue.Width) / 2,
                                    resetLocation.Y - (newValue.Height - oldValue.Height) / 2);
                            }

                            Bounds = new Rect(resetLocation, newSize);
                            break;
                        }
                        case TextAlignment.Right:
                        {
                            // Right alignment keeps the right edge: with right edge 300 and a new
                            // content width of 180, X = 300 − 180 − 20 = 100.
                            resetLocation = new Point(bounds.Right - newValue.Width - MarginThickness.Left - MarginThickness.Right, bounds.Y);
                            if (IsRotation() && TextEditor.IsLoaded)
                            {
                                resetLocation = new Point(bounds.Location.X - (newValue.Width - oldValue.Width) / 2,
                                    resetLocation.Y - (newValue.Height - oldValue.Height) / 2);
                            }

                            Bounds = new Rect(resetLocation, newSize);
                            break;
                        }
                        case TextAlignment.Center:
                        {
                            // Centre alignment moves left by half the width growth: growing from
                            // 100 to 140 moves X left by 20. This is skipped on the first layout,
                            // when the old width is about 0.
                            if (oldValue.Width > 1e-05)
                            {
                                var widthDiff = newValue.Width - oldValue.Width;
                                resetLocation = new Point(bounds.Left - widthDiff / 2, bounds.Y);
                            }

                            if (IsRotation() && TextEditor.IsLoaded)
                            {
                                resetLocation = new Point(bounds.Location.X - (newValue.Width - oldValue.Width) / 2,
                                    resetLocation.Y - (newValue.Height - oldValue.Height) / 2);
                            }

                            Bounds = new Rect(resetLocation, newSize);
                            break;
                        }
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
                case SizeToContent.Manual:
                case SizeToContent.Width:
                    break;
            }
        }

        /// <summary>
        /// 确保文本编辑器有足够的尺寸放置文本
        /// </summary>
        /// <param name="width"></param>
        private void EnsureEnoughTextEditorSize(double width = -1)
        {
            //如果传入了宽度
            var inputWidth = width;

            //传入的宽度没有值那么计算文本宽度
            if (width < 0)
                inputWidth = TextEditor.CalcDocumentMinWidth();
            // Called with -1 or no argument, the width to check is the document's minimum width.
            // Either way the minimum height comes from the document, and sizes are only ever
            // increased to fit.
            var minHeight = TextEditor.CalcDocumentMinHeight();
            if (TextEditor.ArrangingType == ArrangingType.Horizontal)
                EnsureEnoughHorizontalTextEditorSize(inputWidth, minHeight);
            else
                EnsureEnoughVerticalTextEditorSize(inputWidth, minHeight);
        }

        /// <summary>
        /// Grows the editor and the element, adding 20 for the margins, when the content needs at
        /// least the current editor width or more than the current editor height.
        /// </summary>
        private void EnsureEnoughHorizontalTextEditorSize(double minWidth, double minHeight)
        {
            if (TextEditor.ArrangingType == ArrangingType.Horizontal)
                if (minWidth >= TextEditor.Width)
                {
                    TextEditor.Width = minWidth;
                    Width = minWidth + MarginThickness.Left + MarginThickness.Right;
                }


            if (minHeight > TextEditor.Height)
            {
                TextEditor.Height = minHeight;
                Height = minHeight + MarginThickness.Top + MarginThickness.Bottom;
            }
        }

        /// <summary>
        /// For non-horizontal text the axes swap: the minimum width (along the line) is compared
        /// with the editor height, and the minimum height with the editor width.
        /// </summary>
        private void EnsureEnoughVerticalTextEditorSize(double minWidth, double minHeight)
        {
            if (minWidth >= TextEditor.Height)
            {
                TextEditor.Height = minWidth;
                Height = minWidth + MarginThickness.Top + MarginThickness.Bottom;
            }

            if (minHeight > TextEditor.Width)
            {
                TextEditor.Width = minHeight;
                Width = minHeight + MarginThickness.Top + MarginThickness.Bottom;
            }
        }

        /// <summary>
        /// Any rotation other than exactly zero counts, so even a tiny angle takes the
        /// rotation-aware placement paths.
        /// </summary>
        private bool IsRotation()
        {
            if (Math.Abs(Rotation) > Double.Epsilon)
                return true;
            return false;
        }

        public bool IsSupportPropertyFeedback => _isSupportPropertyFeedback;

        public bool IsContextMenuExtendable => _isContextMenuExtendable;

        /// <summary>
        /// Read by the Loaded handler to decide whether the first load enters edit mode.
        /// </summary>
        public bool IsEditable { get; set; }


        #region TransformBehavior方向

        /// <summary>
        /// Corner handles belong to two groups each, for example ScaleBottomLeft is both a bottom
        /// and a left behaviour.
        /// </summary>
        private bool IsBottomTransformBehavior(TransformBehavior behavior)
        {
            if (behavior == TransformBehavior.ScaleBottomCenter ||
                behavior == TransformBehavior.ScaleBottomLeft ||
                behavior == TransformBehavior.ScaleBottomRight)
                return true;
            return false;
        }

        private bool IsTopTransformBehavior(TransformBehavior behavior)
        {
            if (behavior == TransformBehavior.ScaleTopCenter ||
                behavior == TransformBehavior.ScaleTopRight ||
                behavior == TransformBehavior.ScaleTopLeft)
                return true;
            return false;
        }

        /// <summary>
        /// Used in TransformStarted to pin the editor right, and in the check for handles that
        /// switch vertical text to manual sizing.
        /// </summary>
        private bool IsLeftTransformBehavior(TransformBehavior behavior)
        {
            if (behavior == TransformBehavior.ScaleLeftCenter ||
                behavior == TransformBehavior.ScaleTopLeft ||
                behavior == TransformBehavior.ScaleBottomLeft)
                return true;
            return false;
        }

        private bool IsRightTransformBehavior(TransformBehavior behavior)
        {
            if (behavior == TransformBehavior.ScaleRightCenter ||
                behavior == TransformBehavior.ScaleBottomRight ||
                behavior == TransformBehavior.ScaleTopRight)
                return true;
            return false;
        }

        #endregion
    }
}
