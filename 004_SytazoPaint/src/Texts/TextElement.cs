/*
 * Hosts a rich text editor inside a WPF element with a margin of 10 on every side, and keeps the
 * element's Bounds, its Width and Height and the editor's size in step. Size changes arrive three
 * ways: document size changes grow the bounds through UpdateBounds, outside changes to Bounds
 * resize the editor in OnBoundsChanged, and a drag is bracketed by TransformStarted and
 * TransformCompleted, which record the starting size, bounds and behavior and then settle the
 * final size. The _changeInner flag is raised around internal writes so OnBoundsChanged returns
 * early while it is set. EnterEdit and QuitEdit switch editing and border styles in response to
 * taps, keys, right clicks and selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Paint.Documents_.SaveInfos;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Input;
using Sytazo.Paint.Operations;
using Sytazo.Paint.Shapes;
using Sytazo.Paint.Utils_;
using Sytazo.Storage;
using Sytazo.Windows.TextEditor;
using Sytazo.Windows.TextEditor.Rendering;
using Sytazo.Windows.TextEditor.Storage;
using Sytazo.Windows.TextEditor.Utils;
using Sytazo.Windows.TextEditor.ViewModels.TextElements;

namespace Sytazo.Paint.Texts {
  /// <summary>
  /// TextElement.xaml 的交互逻辑
  /// </summary>
  [ElementThumbnail(ElementThumbnailLevel.Never)]
  public partial class TextElement: Element, ISavable<TextSaveInfo>, ISelectionSensitive, ICustomTextEditor, IActiveTextEditors,
                                      IContainsTextEditors, ITransformSensitive, ISelectionTapping, ISelectionKeyboardSensitive, IMask
  {
    /// <summary>
    /// Set by Selected and cleared by Unselected. It decides whether a tap may start editing and
    /// whether the empty-text dotted outline is shown.
    /// </summary>
    private bool _isSelect;
    /// <summary>
    /// Makes IntoEditAfterLoaded take effect only on the first Loaded. Any later Loaded calls
    /// QuitEdit instead.
    /// </summary>
    private bool _isLoaded;
    public  bool IntoEditAfterLoaded;
    /// <summary>
    /// True between TransformStarted and TransformCompleted. While it is true, OnBoundsChanged may
    /// record the dragged size but does not resize the editor.
    /// </summary>
    private bool _isInTranslate;
    private bool _changeInner; //Bounds的大小是否是在内部改变的
    /// <summary>
    /// The last bounds size recorded during a drag. If it is still default when TransformCompleted
    /// runs, that method returns before any resizing or TransformCompletedAdapter.
    /// </summary>
    private Size _lastSize;
    private Size _oldSize;
    private Size _groupOldSize;            //进行一致缩放时，组合的原来的大小。
    private bool _isUniformTransform; //是否正在进行一致缩放。
    private ElementSaveInfo _oldElementSaveInfo; //缩放前保存的SaveInfo。
    /// <summary>
    /// The primary behavior of the current or latest drag. TransformCompletedAdapter reads it to
    /// choose which edge stays fixed.
    /// </summary>
    private TransformBehavior _currentBehavior;
    /// <summary>
    /// Bounds at drag start. The opposite edge is anchored to it when the height or width is
    /// corrected afterwards.
    /// </summary>
    private Rect              _elementBoundsCache;
    /// <summary>
    /// Set when a key press with Key.ImeProcessed started editing. The matching key release is then
    /// swallowed and replayed.
    /// </summary>
    private bool              _isImeProcessed ;

    public  bool         IsInEditState { get; private set; }
    public  bool         IsEmpty       => string.IsNullOrEmpty(TextEditor.Text);
    /// <summary>
    /// 四周的缩进
    /// </summary>
    public Thickness MarginThickness => new Thickness(10);
    public TextElement()
      :this(false)
    {

    }

    public bool PropertyFeedback { get; } = true;

    /// <summary>
    /// When intoEditAfterLoaded is true, the editor starts editable and EnterEdit runs on the first
    /// Loaded. Handlers on the text view are attached in Loaded and detached in Unloaded, so they
    /// only live while the element is in the visual tree.
    /// </summary>
    public TextElement(bool intoEditAfterLoaded)
    {
      InitializeComponent();
      TextEditor.IsEditable = intoEditAfterLoaded;
      Name = "文本";
      IntoEditAfterLoaded = intoEditAfterLoaded;
      Loaded += TextElement_Loaded;
      Unloaded += TextElement_Unloaded;
      BoundsChanged += OnBoundsChanged;
    }

    private void TextElement_Loaded(object sender, RoutedEventArgs e)
    {
      TextEditor.TextArea.TextView.DocumentSizeChanged += TextViewOnDocumentSizeChanged;
      TextEditor.MouseRightButtonDown                  += TextElement_MouseRightButtonDown;
      if (IntoEditAfterLoaded && !_isLoaded) {
        EnterEdit();
      }
      else {
        QuitEdit();
      }
      _isLoaded = true;
      // An empty, unselected element with no placeholder shows a dotted outline so it stays
      // visible and tappable.
      if (!this.ContainsPlaceholder())
      {
        if (TextEditor.Text.Length <1 && !_isSelect)
        {
          DottedBorder.Visibility = Visibility.Visible;
        }
        else
        {
          DottedBorder.Visibility = Visibility.Collapsed;
        }
      }
      // EnsureMinBounds and EnsureTextSpace read visual lines and document size, so they only run
      // once the document has been built.
      if (TextEditor.TextArea.TextView.IsDocumentBuilt) {
        EnsureMinBounds();
        EnsureTextSpace();
      }

      // Before layout, ActualHeight is 0, so an explicit Height is used instead. For example,
      // Height 100 with ActualHeight 0 gives an editor height of 80. With no explicit size and no
      // layout, Math.Max clamps the result to 0.
      var height = !double.IsNaN(Height) && ActualHeight < double.Epsilon? Height:ActualHeight;
      var width  = !double.IsNaN(Width) && ActualWidth < double.Epsilon ? Width :ActualWidth;
      TextEditor.Height = Math.Max(height - MarginThickness.Top - MarginThickness.Bottom, 0);
      TextEditor.Width  = Math.Max(width - MarginThickness.Left - MarginThickness.Right, 0);
    }

    private void TextElement_Unloaded(object sender, RoutedEventArgs e)
    {
      TextEditor.TextArea.TextView.DocumentSizeChanged -= TextViewOnDocumentSizeChanged;
      TextEditor.MouseRightButtonDown -= TextElement_MouseRightButtonDown;
    }

    /// <summary>
    /// While TransformForUniformScale is running it sets the bounds itself, so document size
    /// changes are ignored here.
    /// </summary>
    private void TextViewOnDocumentSizeChanged(object sender, ValueChangeEventArgs<Size> e)
    {
      //如果正在进行一致缩放，不进行后续的更新操作
      if (this._isUniformTransform) {
        return;
      }

      // If the content plus margins no longer fits and the editor has a fixed size, it switches to
      // height-to-content so UpdateBounds grows the element. For example, a document height of 45
      // plus margins is 65, which exceeds a bounds height of 60 and triggers the switch.
      if (e.NewValue.Height + MarginThickness.Top + MarginThickness.Bottom > Bounds.Height &&
          TextEditor.SizeToContent == SizeToContent.Manual) {
        TextEditor.SizeToContent = SizeToContent.Height;
      }

      UpdateBounds(e.OldValue, e.NewValue);
    }

    void TextElement_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
      QuitEdit();
    }

    private void OnBoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
    {
      var newValue = e.NewValue;
      // Prevents re-entry. Internal writes to Bounds or size set this flag first, so only outside
      // changes get past this point.
      if (_changeInner)
      {
        return;
      }
      _changeInner = true;
      if (this._isInTranslate) {
        if (_oldSize != default(Size))   //如果_oldSize有值，说明此时是进行组合的一致缩放，不进行判断
        {
          _lastSize = newValue.Size;
        }
      }

      if (!this._isInTranslate) {//如果不是正在缩放，而Bounds被外界改变了，则根据大小调整各个值
        // Size changes under 0.1 are ignored. A real change resizes the element to at least 21x21,
        // fits the editor inside the margins and fixes its size. For example, new bounds of 15x40
        // give a 21x40 element and a 1x20 editor.
        if (!Nearly.Equals(e.OldValue.Size, e.NewValue.Size, 0.1))
        {
          Width = Math.Max(e.NewValue.Width, 21);
          Height = Math.Max(e.NewValue.Height, 21);
          TextEditor.Width = Width-MarginThickness.Left-MarginThickness.Right;
          TextEditor.Height = Height - MarginThickness.Top - MarginThickness.Bottom;
          TextEditor.SizeToContent = SizeToContent.Manual;
        }
      }

      _changeInner = false;
    }

    public void Tapped(ModeInputEventArgs e) {
      // A tap starts editing only when this element is selected, or when its top group element is
      // selected.
      if (!_isSelect && !(this.TopGroupElement() is GroupElement groupElement && groupElement.GetIsSelected())) {
        return;
      }
      // The tap position is in slide coordinates. It is converted to text view coordinates so the
      // caret lands under the pointer.
      var p = Slide.GetSlide(this).TranslatePoint(e.Position, TextEditor.TextArea.TextView);
      EnterEdit();
      TextEditor.TextArea.SetCaretOffsetToMousePosition(p);

    }

    public  void Selected()
    {
      DottedBorder.Visibility = Visibility.Collapsed;
      _isSelect               = true;
    }

    public  void Unselected()
    {
      if (!this.ContainsPlaceholder())
      {
        DottedBorder.Visibility = TextEditor.Text.Length < 1? Visibility.Visible: Visibility.Collapsed;
      }
      QuitEdit();
      _isSelect               = false;
    }
    /// <summary>
    /// Records the group size, own size, save info and bounds before leaving edit mode. A top or
    /// bottom handle fixes the editor size so the height follows the drag. A left or right side
    /// handle relaxes width-and-height sizing to height only, so the width follows the drag while
    /// the height still fits the text.
    /// </summary>
    public void TransformStarted(TransformRoutedEventArgs args)
    {
      _groupOldSize = this.TopGroupElement().Bounds.Size;
      _oldSize      = Bounds.Size;
      QuitEdit();
      _isInTranslate      = true;
      _oldElementSaveInfo = this.GetElementSaveInfo();
      _elementBoundsCache = Bounds;
      _currentBehavior    = args.PrimaryBehavior;

      if (_currentBehavior == TransformBehavior.ScaleBottomCenter ||
          _currentBehavior == TransformBehavior.ScaleBottomLeft ||
          _currentBehavior == TransformBehavior.ScaleBottomRight
          || _currentBehavior == TransformBehavior.ScaleTopCenter ||
          _currentBehavior == TransformBehavior.ScaleTopLeft ||
          _currentBehavior == TransformBehavior.ScaleTopRight) {
        TextEditor.SizeToContent = SizeToContent.Manual;
      }

      if (_currentBehavior == TransformBehavior.ScaleLeftCenter ||
          _currentBehavior == TransformBehavior.ScaleRightCenter) {
        if (TextEditor.SizeToContent == SizeToContent.WidthAndHeight) {
          TextEditor.SizeToContent = SizeToContent.Height;
        }
      }
    }

    public void TransformCompleted(TransformRoutedEventArgs args)
    {
      QuitEdit();
      _isInTranslate      = false;
      if (_lastSize == default(Size))
      {
        return;
      }

      if (Bounds.Size != _lastSize)
      {
        var newGroupSize = this.TopGroupElement().Bounds.Size;
        //组合的比例
        bool result = Math.Abs((_groupOldSize.Width / _groupOldSize.Height) - (newGroupSize.Width / newGroupSize.Height)) < 0.01;
        if (this.IsGrouped() && (args.PrimaryBehavior == TransformBehavior.ScaleBottomLeft ||
                           args.PrimaryBehavior == TransformBehavior.ScaleBottomRight ||
                           args.PrimaryBehavior == TransformBehavior.ScaleTopLeft ||
                           args.PrimaryBehavior == TransformBehavior.ScaleTopRight) && result) {
          // A corner drag of a grouped element that keeps its proportions scales fonts as well.
          // Other resizes simply apply the recorded size, with the editor set to that size minus
          // the margins.
          TransformForUniformScale(newGroupSize);
        }
        else if (args.PrimaryBehavior != TransformBehavior.Translate && args.PrimaryBehavior != TransformBehavior.Rotate) {
          _changeInner = true;
          Size         = _lastSize;
          TextEditor.Width  = Math.Max(_lastSize.Width - MarginThickness.Left - MarginThickness.Right, 0);
          TextEditor.Height = Math.Max(_lastSize.Height - MarginThickness.Top - MarginThickness.Bottom, 0);
          _changeInner = false;
        }
      }


      TransformCompletedAdapter();


    }
    /// <summary>
    /// After a resize (not None, Translate or Rotate), first grows the height so the whole document
    /// fits, keeping the edge opposite the dragged handle in place. It then widens the element to
    /// the content's minimum width if the width fell below it.
    /// </summary>
    private void TransformCompletedAdapter() {
      if (_currentBehavior != TransformBehavior.None &&
          _currentBehavior != TransformBehavior.Translate &&
          _currentBehavior != TransformBehavior.Rotate) {
        // 如果 Document 的尺寸比 TextElement 还大，上下对齐使用的 Size 是 Document 的
        // 然后我们取得 Document 实际的尺寸，这个为 内容 + Padding。
        var size = TextEditor.TextArea.TextView.DocumentSize;
        // 然后决定要不要调整 Bounds 的高度
        // 1. 能完整装下 Document，不进行操作
        // 2. 比 Document 小，调整到 Document 的大小
        if (Height < size.Height + MarginThickness.Top + MarginThickness.Bottom) {
          TextEditor.SizeToContent = SizeToContent.Height;
          TextEditor.Width = Math.Max(Width - MarginThickness.Left - MarginThickness.Right, 0);

          // The new height is found by measuring the document at the new editor width, then adding
          // the top and bottom margins.
          var newHeight = TextEditor.TextArea.TextView.CalculateDocumentHeight(Math.Max(Width - MarginThickness.Left - MarginThickness.Right,0)) + MarginThickness.Top + MarginThickness.Bottom;
          // A bottom handle keeps the top edge. When rotated, the centre is moved along the
          // rotated axis by offsetY instead; for example, an old height of 100 and a new height of
          // 140 give offsetY = 50 - 70 = -20.
          if (_currentBehavior == TransformBehavior.ScaleBottomLeft ||
              _currentBehavior == TransformBehavior.ScaleBottomCenter ||
              _currentBehavior == TransformBehavior.ScaleBottomRight) {
            var location = Location;
            if (IsRotation())
            {
              var offsetY = _elementBoundsCache.Height / 2d - newHeight / 2;
              var oldCenter = _elementBoundsCache.Center();
              var offset = oldCenter + ShapeElementHelper.GetRotateVector(new Vector(0, -1), Rotation) * offsetY;
              location = new Point(offset.X - Width / 2, offset.Y - newHeight / 2);
            }
            Bounds = new Rect(location, new Size(Width, newHeight));
          }

          if (_currentBehavior == TransformBehavior.ScaleTopLeft ||
              _currentBehavior == TransformBehavior.ScaleTopCenter ||
              _currentBehavior == TransformBehavior.ScaleTopRight) {
            // A top handle keeps the old bottom edge. For example, an old Y of 50 and height of
            // 100 give a bottom of 150, so a new height of 140 puts Y at 10.
            var location = new Point(Location.X, _elementBoundsCache.BottomRight.Y - newHeight);
            if (IsRotation())
            {
              var offsetY = _elementBoundsCache.Height / 2d - newHeight / 2;
              var oldCenter = _elementBoundsCache.Center();
              var offset = oldCenter + ShapeElementHelper.GetRotateVector(new Vector(0, -1), Rotation - 180) * offsetY;
              location = new Point(offset.X - Width / 2, offset.Y - newHeight / 2);
            }
            Bounds = new Rect(location, new Size(Width, newHeight));
          }
        }
        // 否则放大到编辑框的大小
        else {
          // The document already fits, so the editor simply fills the element inside the margins.
          TextEditor.Width = Math.Max(Width - MarginThickness.Left - MarginThickness.Right, 0);
          TextEditor.Height = Height - MarginThickness.Top - MarginThickness.Bottom;
        }

        if (TextEditor.TextArea.TextView.VisualLines != null) {
          var minSize = TextEditor.TextArea.TextView.GetMinSize();
          // If the inner width is below the content's minimum width, the element is widened to
          // that minimum plus margins. For left-side handles, X is moved so the old right edge
          // stays put; for example, a right edge of 300 and a minimum width of 120 give X = 300 -
          // 140 = 160.
          if (Width - MarginThickness.Left - MarginThickness.Right < minSize.Width) {

           
            if (_currentBehavior == TransformBehavior.ScaleTopLeft ||
                _currentBehavior == TransformBehavior.ScaleLeftCenter ||
                _currentBehavior == TransformBehavior.ScaleBottomLeft
            ) {
              var location = new Point(_elementBoundsCache.BottomRight.X - minSize.Width - MarginThickness.Left - MarginThickness.Right, Bounds.Y);
              Location = location;
            }
            Width           = minSize.Width  + MarginThickness.Left + MarginThickness.Right;
            TextEditor.Width  = minSize.Width;
          }
        }
      }
    }

    /// <summary>
    /// The ratio comes from the group widths; for example, 200 to 300 gives 1.5, so 14-point text
    /// becomes 21. Element size (at least 20) and every stored font size are scaled, then the view
    /// is redrawn. The flag stops DocumentSizeChanged from resizing the element in the middle of
    /// this.
    /// </summary>
    private void TransformForUniformScale(Size groupNewSize)
    {
      _isUniformTransform = true;
      double ratio        = groupNewSize.Width / _groupOldSize.Width;
      double newWidth     = Width  * ratio;
      double newHeight    = Height * ratio;
      Width               = Math.Max(newWidth, 20);
      Height              = Math.Max(newHeight, 20);

      TextEditor.PropertyManager.LinePropDic.Values.ForEach(x=>  x.DefaultRunProperty.FontSize *= ratio);
      TextEditor.PropertyManager.RunPropDic.Values.ForEach(x => x.FontSize *= ratio);
      TextEditor.PropertyManager.CurrentRunProperty.FontSize         *= ratio;
      TextEditor.PropertyManager.CurrentLineProperty.DefaultRunProperty.FontSize *= ratio;
      TextEditor.TextArea.TextView.Redraw(Math.Max(TextEditor.Width, 0));

      // The element size is then set back to the last size recorded during the drag.
      Size = _lastSize;


      // Old and new sizes are the same, so UpdateBounds applies no location offset and only refits
      // the height or size to the document.
      UpdateBounds(TextEditor.TextArea.TextView.DocumentSize, TextEditor.TextArea.TextView.DocumentSize);

      // The save info captured in TransformStarted and the current save info form one undo step
      // covering the whole uniform scale.
      ElementsDeltaOperation operation = new ElementsDeltaOperation(Slide.GetSlide(this), this, _oldElementSaveInfo, SaveInfoExtension.GetElementSaveInfo(this));
      Board.GetUndoRedoProvider(Slide.GetSlide(this)).Insert(operation);

      _isUniformTransform = false;
    }

    public event EventHandler<EventArgs> EnterEditing;
    public event EventHandler<EventArgs> QuitEditing;

    /// <summary>
    /// Does nothing when the editor can never be edited. Otherwise it selects the element if
    /// needed, shows the dotted border instead of the solid one and raises EnterEditing.
    /// </summary>
    private void EnterEdit()
    {
      if (TextEditor.CannotEditEver)
        return ;
      if (!_isSelect) {
        this.Select();
      }
      TextEditor.IsEditable = true;
      SolidBorderVisibility = Visibility.Collapsed;
      DottedBorderVisibility = Visibility.Visible;
      IsInEditState    = true;
      EnterEditing?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Clears the text selection before making the editor read-only, restores the solid border and
    /// raises QuitEditing. This runs whether or not the element was editing.
    /// </summary>
    public void QuitEdit()
    {
      TextEditor.TextArea.ClearSelection();
      TextEditor.IsEditable = false;
      SolidBorderVisibility = Visibility.Visible;
      DottedBorderVisibility = Visibility.Collapsed;
      IsInEditState    = false;
      QuitEditing?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Stores the bounds size rather than Width and Height, together with the rich text.
    /// </summary>
    public TextSaveInfo GetSaveInfo() {
      return  new TextSaveInfo {
        Width =  Bounds.Width,
        Height = Bounds.Height,
        RichText = TextEditor.RichText
      };
    }

    /// <summary>
    /// Text-change undo recording is turned off while restoring and turned back on in finally, even
    /// if applying the text throws. Sizes below 21 are raised to 21.
    /// </summary>
    public void SetSaveInfo(TextSaveInfo saveInfo) {
      try {
        TextEditor.TextArea.TextChangeUndoRedoService.IsTextChangeUndoRedoEnable = false;
        Width             = Math.Max(saveInfo.Width, 21);
        Height            = Math.Max(saveInfo.Height, 21);
        TextEditor.Width  = Width-MarginThickness.Left-MarginThickness.Right;
        TextEditor.Height = Height - MarginThickness.Top - MarginThickness.Bottom;
        if (saveInfo.RichText != null)
        {
          // Stored line spacings of 0, 3 and 6 are rewritten to 1, 4 and 8 before the text is
          // applied. Other values pass through unchanged.
          saveInfo.RichText.TextLines.ForEach(x =>
          {
            if (Math.Abs(x.LineSpacing - 0) < 0.001)
            {
              x.LineSpacing = 1;
            }

            if (Math.Abs(x.LineSpacing - 3) < 0.001)
            {
              x.LineSpacing = 4;
            }

            if (Math.Abs(x.LineSpacing - 6) < 0.001)
            {
              x.LineSpacing = 8;
            }
          });
          TextEditor.RichText = saveInfo.RichText;
        }

      }
      finally {
        TextEditor.TextArea.TextChangeUndoRedoService.IsTextChangeUndoRedoEnable = true;
      }
    }

    /// <summary>
    /// Both border visibilities default to Visible until EnterEdit or QuitEdit sets them.
    /// </summary>
    public static readonly DependencyProperty SolidBorderVisibilityProperty = DependencyProperty.Register(
      "SolidBorderVisibility", typeof(Visibility), typeof(TextElement), new PropertyMetadata(Visibility.Visible));

    public Visibility SolidBorderVisibility {
      get { return (Visibility) GetValue(SolidBorderVisibilityProperty); }
      set { SetValue(SolidBorderVisibilityProperty, value); }
    }

    public static readonly DependencyProperty DottedBorderVisibilityProperty = DependencyProperty.Register(
      "DottedBorderVisibility", typeof(Visibility), typeof(TextElement), new PropertyMetadata(Visibility.Visible));

    public Visibility DottedBorderVisibility {
      get { return (Visibility) GetValue(DottedBorderVisibilityProperty); }
      set { SetValue(DottedBorderVisibilityProperty, value); }
    }

    /// <summary>
    /// Esc with no modifiers and no auto-repeat leaves edit mode. The IME flag is reset on every
    /// press. Keys outside ValidKeys, and Ctrl combinations, stop here; any other key on a
    /// read-only editor starts editing first.
    /// </summary>
    public void OnPreviewKeyPress(KeyEventArgs e) {
      if (e.Key == Key.Escape && !e.IsRepeat && Keyboard.Modifiers == ModifierKeys.None) {
        if (TextEditor.IsEditable) {
          QuitEdit();
        }
      }

      _isImeProcessed = false;
      if (!ValidKeys.Contains(e.Key)) {
        return;
      }

      if (Keyboard.Modifiers == ModifierKeys.Control) {
        return;
      }
      if (!TextEditor.IsEditable) {
        // The caret is moved to the end of the text before editing starts, so the typed key is
        // added after the existing text.
        TextEditor.TextArea.Caret.Offset = TextEditor.Document.TextLength;
        EnterEdit();
        // Text Editor 在 IME 输入之前按下特殊按键时有 bug。
        // 不管怎样特殊按键都会触发 PreviewKeyUp 事件，却没有人会为其触发 PreviewKeyDown 事件。
        if (e.Key == Key.ImeProcessed) {
          e.Handled = true;
          _isImeProcessed = true;
        }
      }
    }

    public void OnKeyPress(KeyEventArgs e) {
    }

    public void OnKeyRelease(KeyEventArgs e) {
    }

    public void OnPreviewKeyRelease(KeyEventArgs e) {
      // 如果按下的是 IME Processed，在失去焦点之前松开时，会发送一个全新的 KeyEvent 到 TextEditor 里面
      // 这个新消息在 TextEditor 里面表现为 IME 输入之前，松开快捷键，这会触发 IME 输入或者 TextEditor 的 Bug
      if (_isImeProcessed) {
        _isImeProcessed = false;
        e.Handled       = true;
        SimulatedKeyboard.KeyDown(e.Key);
        SimulatedKeyboard.KeyUp(e.Key);
      }
    }

    /// <summary>
    /// Returns a new one-item list on each call. GetContainsTextEditors below returns the same
    /// editor.
    /// </summary>
    public List<Sytazo.Windows.TextEditor.TextEditor> GetActiveTextEditors()
    {
      return new List<Sytazo.Windows.TextEditor.TextEditor>{TextEditor};
    }

    public List<Sytazo.Windows.TextEditor.TextEditor> GetContainsTextEditors()
    {
      return new List<Sytazo.Windows.TextEditor.TextEditor>{TextEditor};
    }

    //根据字体的变化获得新的Bounds
    private void UpdateBounds(Size oldValue,Size newValue)
    {
      // Recomputes Bounds from a document size change according to the editor's sizing mode. In
      // Height mode the width is kept and the height becomes the document height plus margins;
      // when rotated, Y moves up by half the growth, so growth from 40 to 60 lowers Y by 10. In
      // WidthAndHeight mode the edge to keep depends on text alignment. Manual and Width modes
      // leave the bounds alone. EnsureMinBounds always runs afterwards.
      _changeInner = true;
      switch (TextEditor.SizeToContent) {
        case SizeToContent.Height: {
          var location = Bounds.Location;
          if (IsRotation())
          {
            location = new Point(location.X, location.Y - (newValue.Height - oldValue.Height) / 2);
          }
          Bounds = new Rect(location,  new Size(Bounds.Width, newValue.Height + MarginThickness.Top + MarginThickness.Bottom));
          break;
        }

        case SizeToContent.WidthAndHeight: {
          var newSize = new Size(newValue.Width + MarginThickness.Left + MarginThickness.Right,
            newValue.Height+MarginThickness.Top + MarginThickness.Bottom);
          var location = Bounds.Location;
          switch (TextEditor.CurrentLineProperty.TextAlignment) {
            case TextAlignment.Justify: {
              // With Justify alignment the bounds are not changed at all.
              break;
            }

            case TextAlignment.Left: {
              if (IsRotation())
              {
                location = new Point(location.X - (newValue.Width - oldValue.Width) / 2, location.Y - (newValue.Height - oldValue.Height) / 2);
              }
              Bounds = new Rect(location, newSize);
              break;
            }

            case TextAlignment.Right: {
              // Right alignment keeps the old right edge: the new X is Right minus the new
              // document width minus both margins.
              location = new Point(Bounds.Right - newValue.Width - MarginThickness.Left - MarginThickness.Right, Bounds.Y);
              if (IsRotation())
              {
                location = new Point(Bounds.Location.X - (newValue.Width - oldValue.Width) / 2, location.Y - (newValue.Height - oldValue.Height) / 2);
              }
              Bounds = new Rect(location, newSize);
              break;
            }

            case TextAlignment.Center: {
              var offsetWidth = newValue.Width - oldValue.Width;
              // Centre alignment shifts left by half the width growth. For example, growth from
              // 100 to 140 moves X left by 20.
              location = new Point(Bounds.Left - offsetWidth / 2, Bounds.Y);
              if (IsRotation())
              {
                location = new Point(Bounds.Location.X - (newValue.Width - oldValue.Width) / 2, location.Y - (newValue.Height - oldValue.Height) / 2);
              }
              Bounds = new Rect(location, newSize);
              break;
            }
          }

          break;
        }

        case SizeToContent.Manual: {

          break;
        }

        case SizeToContent.Width: {

          break;
        }
      }

      EnsureMinBounds();
      _changeInner = false;
    }
    /// <summary>
    /// Only widens, never narrows. If the content's minimum width exceeds the inner width, both
    /// editor and element are widened to fit. It does nothing before any visual lines exist.
    /// </summary>
    private void EnsureMinBounds ()
    {
      if (TextEditor.TextArea.TextView.VisualLines == null || TextEditor.TextArea.TextView.VisualLines.Any() == false) {
        return ;
      }

      var size = TextEditor.TextArea.TextView.GetMinSize();
      var minWidth = size.Width;
      if (minWidth > Bounds.Width - MarginThickness.Left - MarginThickness.Right) {
        TextEditor.Width = minWidth;
        Width     = minWidth + MarginThickness.Left + MarginThickness.Right;
      }


    }
    //判断文字是否与元素外溢
    private void EnsureTextSpace ()
    {
      // Grows the element and editor to the document size plus margins in each direction that
      // overflows, and never shrinks them. For example, a document 150 wide in a 120-wide element
      // gives a width of 170.
      _changeInner = true;
      var size = TextEditor.TextArea.TextView.DocumentSize;
      if (size.Width > Bounds.Width - MarginThickness.Left - MarginThickness.Right) {
        Width = size.Width + MarginThickness.Left + MarginThickness.Right;
        TextEditor.Width = size.Width;

      }

      if (size.Height > Bounds.Height - MarginThickness.Top - MarginThickness.Bottom) {
        Height = size.Height + MarginThickness.Top + MarginThickness.Bottom;
        TextEditor.Height = size.Height;
      }

      _changeInner = false;
    }
    /// <summary>
    /// Any rotation larger than Double.Epsilon in either direction counts as rotated.
    /// </summary>
    private bool IsRotation()
    {
      return Math.Abs(Rotation) > Double.Epsilon;
    }
    public bool DisplayEditable { get; }
  }
}
