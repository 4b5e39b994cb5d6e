/*
 * A slide element that hosts an editable rich text box and exposes its content, formatting,
 * geometry and editing lifecycle to the slide. The box sits in a grid between an invisible button,
 * used to take focus away, and a transparent overlay that catches hits when editing is off. State
 * is saved and restored through SaveInfo as RTF, translation offsets, width, the editable flag and
 * paragraph padding ranges. Resizing changes Width and scales font sizes instead of scaling the
 * visual. Gaining focus snapshots the saved state and raises EditStartEvent; losing focus raises
 * EditCompleteEvent with that same snapshot.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;
using Sytazo.Paint.Figures;
using Sytazo.Paint.Histories;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Environments;
using Sytazo.Windows.Storage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Button = System.Windows.Controls.Button;
using Point = System.Windows.Point;
using Cursor = System.Windows.Input.Cursor;
using System.Xml.Linq;
using System.Windows.Input;
using System.Xaml;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;


namespace Sytazo.Paint.Texts
{
    /// <summary>
    /// <typeparamref name="RichTextElement"/>通过<see cref="ResourceDictionary"/>中赋值的<see cref="Style"/>
    /// 功能最全的文字，支持大小，颜色，格式，背景色设置
    /// </summary>
    [SavableTypeExport("RichText", "RichTextElement")]
    [Transform(PermittedTransforms.LeftCenterScale | PermittedTransforms.RightCenterScale |
               PermittedTransforms.Translate |
               PermittedTransforms.NoFlippingFlag)]
    public class RichTextElement : UserControl, IText, ICustomHitTestElement, INotifyWhileTransform,
        ISelectedAloneNotifiable, ICustomBoundsElement
    {
        /// <summary>
        /// Backing field for IsEditable; the property's setter also switches the overlay's hit
        /// testing.
        /// </summary>
        private bool _isEditable;
        /// <summary>
        /// Snapshot from GetObjectData taken when the box gains focus and set back to null when it
        /// loses focus, so it is non-null only during an edit.
        /// </summary>
        private SaveInfo _dataBeforeEdit;
        /// <summary>
        /// True from OnTransformStarted until OnTransformCompleted or OnUnselectedAlone;
        /// MiniBarTextMode ignores presses while any text on the slide has it set.
        /// </summary>
        internal bool IsTransforming { get; private set; }


        //由于特殊处理（对可编辑模式外的文本的碰撞检测仅采用网格）导致了很多麻烦（比如在边缘空白外拖动，可能会拖动到已编辑文字
        //），所以采用一个透明的网格覆盖在文本的外面参与碰撞。仅对按钮文字等会用到。
        private readonly Grid _innerGrid;
        

        /// <summary>
        /// An empty box still reads as a single newline, which also counts as empty.
        /// </summary>
        public bool IsEmpty { get { return string.IsNullOrEmpty(PlainText) || PlainText == Environment.NewLine; } }

        /// <summary>
        /// 允许编辑时包含碰撞检测
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                _isEditable = value;
                // The overlay is added to the panel last, so it sits on top. When editing is off
                // it takes the hits for the whole box, and when editing is on it lets them through
                // to the text.
                _innerGrid.IsHitTestVisible = !value;
            }
        }

        /// <summary>
        /// Each entry is (start offset, end offset, paragraph padding); the constructor seeds a
        /// single entry of (0, 0, zero padding).
        /// </summary>
        private List<Tuple<int, int, Thickness>> lineSpaceData;
        public List<Tuple<int, int, Thickness>> LineSpaceData
        {
            get { return lineSpaceData; }
            set
            {
                // Storing the list also applies every entry to the current document at once. It
                // therefore expects a non-null list, and it must be set after the content it
                // refers to has been loaded.
                lineSpaceData = value;
                foreach (var tuple in value)
                {
                    SetLineSpace(tuple);
                }
            }
        }

        private void SetLineSpace(Tuple<int,int,Thickness> tuple)
        {
            // Offsets count symbols from ContentStart, including element tags, not just
            // characters.
            int startOffset = tuple.Item1;
            int endOffset = tuple.Item2;
            var thickness = tuple.Item3;

            var start = Text.Document.ContentStart.GetPositionAtOffset(startOffset);
            var end = Text.Document.ContentStart.GetPositionAtOffset(endOffset);

            // An offset past the end of the content yields a null pointer, and such an entry is
            // skipped without error.
            if (start != null && end != null)
            {
                var range = new TextRange(start, end);
                // Padding is a paragraph property, so it lands on the blocks the range touches
                // rather than on the text runs.
                range.ApplyPropertyValue(Block.PaddingProperty, thickness);
            }
                
        }

        /// <summary>
        /// The whole document as an RTF string: reading saves every block to RTF, and writing
        /// parses RTF in place of all current content.
        /// </summary>
        public string RichText
        {
            get
            {
                using (var mem = new MemoryStream())
                {
                    var range = new TextRange(Text.Document.ContentStart, Text.Document.ContentEnd);
                    range.Save(mem, DataFormats.Rtf);
                    // Save leaves the stream at its end, so it is rewound before reading; without
                    // the rewind the result would be empty.
                    mem.Seek(0, SeekOrigin.Begin);

                    using (var reader = new StreamReader(mem))
                        return reader.ReadToEnd();
                }
            }
            set
            {
                var range = new TextRange(Text.Document.ContentStart, Text.Document.ContentEnd);
                using (var mem = new MemoryStream())
                {
                    using (var writer = new StreamWriter(mem))
                    {
                        writer.Write(value);
                        // Flush pushes the writer's buffered text into the stream, and the rewind
                        // lets Load read it from the start; skipping either step leaves Load with
                        // nothing to parse.
                        writer.Flush();
                        mem.Seek(0, SeekOrigin.Begin);

                        range.Load(mem, DataFormats.Rtf);
                    }
                }
            }

        }

        public bool IsSpeeching { get; set; }

        public string PlainText
        {
            get { return new TextRange(Text.Document.ContentStart, Text.Document.ContentEnd).Text; }
            set
            {
                // Setting replaces every block with one paragraph holding one run, so all existing
                // formatting and padding is lost.
                Text.Document.Blocks.Clear();
                Text.Document.Blocks.Add(new Paragraph(new Run(value)));
            }
        }

        public double RealWidth { get; set; }

        /// <summary>
        /// 文本编辑时单击
        /// </summary>
        public readonly UIElement FocusGetter;
        public readonly RichTextBox Text;

        /// <summary>
        /// Loaded once in the static constructor and shared by the inner box of every instance.
        /// </summary>
        private static readonly Style TextStyle;

        /// <summary>
        /// Static, so each GetFormattedText call from any instance resets it to 12 and raises it to
        /// the largest run font size it finds.
        /// </summary>
        private static double _maxFontSize;

        /// <summary>
        /// 获取编辑之前的数据
        /// </summary>
        public SaveInfo GetDataBeforeEdit()
        {
            return _dataBeforeEdit;
        }

        public List<Tuple<int, int, FormatPainter>> ListTableData;
        public string FlowDocumentToHtmlContent;

        static RichTextElement()
        {
            // Both events bubble, so containers further up the tree can handle edits of any text
            // element.
            EditStartEvent = EventManager.RegisterRoutedEvent(
                "EditStartEvent", RoutingStrategy.Bubble, typeof (EditStartEventHandler), typeof (RichTextElement));
            EditCompleteEvent = EventManager.RegisterRoutedEvent(
                "EditCompleteEvent", RoutingStrategy.Bubble, typeof (EditCompleteEventHandler), typeof (RichTextElement));
            _maxFontSize = 12;

            var dictionary = new ResourceDictionary
            {
                Source =
                    new Uri("pack://application:,,,/Sytazo.Paint.Core;component/Themes/Texts/RichTextElement.xaml")
            };
            TextStyle = (Style) dictionary["RichTextBoxBasicStyle"];
        }

        /// <summary>
        /// MinWidth also acts as a floor in Transform when a resize would shrink the box below it.
        /// </summary>
        private const double DefaultWidth = 540;
        private const double DefaultMaxWidth = 1920;
        private const double DefaultMinWidth = 20;

        public static readonly RoutedEvent EditStartEvent;
        public static readonly RoutedEvent EditCompleteEvent;

        public RichTextElement()
        {
            this.Focusable = true;

            Text = new BigCaretRichTextBox {Style = TextStyle};
            Text.SetValue(FlowDocument.LineHeightProperty, 0.1);
            // The focus handlers drive the edit start and edit complete events; the stylus handler
            // keeps stylus presses from travelling past the box while editing.
            Text.GotFocus += RichTextGotFocus;
            Text.LostFocus += RichTextLostFocus;
            Text.SelectionChanged += OnTextSelectionChanged;
            Text.TextChanged += OnTextChanged;
            Text.StylusDown += Text_StylusDown;

            _innerGrid = new Grid {Background = Brushes.Transparent};
            // Children stack in the order added: the invisible button at the bottom, the text box
            // above it and the overlay on top.
            var panel = new Grid();
            // Opacity 0 keeps the button invisible while it can still take keyboard focus, which
            // is how LoseFocus pulls focus out of the text box.
            FocusGetter = new Button {Opacity = 0};
            panel.Children.Add(FocusGetter);
            panel.Children.Add(Text);
            panel.Children.Add(_innerGrid);
            Content = panel;

            this.Width = DefaultWidth;
            this.MaxWidth = DefaultMaxWidth;
            this.MinWidth = DefaultMinWidth;

            Extensions = new ExtensionCollection<IElement>(this);
            // Starting editable turns off the overlay's hit testing, so the new box can be typed
            // in straight away.
            IsEditable = true;
            // The field is set directly rather than through LineSpaceData, so no padding is
            // applied to the still-empty document.
            lineSpaceData = new List<Tuple<int, int, Thickness>> { new Tuple<int, int, Thickness>(0, 0, new Thickness(0,0,0,0)) };
        }

        /// <summary>
        /// Space kept between the box's right edge and the right edge of the main window's bounds.
        /// </summary>
        private const double DefaultRemain = 50;

        public RichTextElement(double left, double recommendWidth)
            : this()
        {
            // Example: a window 1920 wide and a left of 400 give MaxWidth 1920 - 400 - 50 = 1470;
            // a recommended width of 2000 then becomes 1470 before the extra margin is added.
            MaxWidth = ScreenHelper.MainWindowActualBounds.Width - left - DefaultRemain;
            Width = recommendWidth < MaxWidth ? recommendWidth : MaxWidth;
            // 文字工具存在一些偏差，宽度放大10份
            Width += ScreenHelper.GetRelativePixel(10);
        }

        /// <summary>
        /// 失去焦点，编辑状态下对白板有效
        /// </summary>
        public void LoseFocus()
        {
            // Moving focus to the hidden button makes the text box lose focus, which raises
            // EditCompleteEvent through RichTextLostFocus.
            FocusGetter.Focus();
        }

        /// <summary>
        /// 设置编辑状态
        /// </summary>
        public void SetFocus()
        {
            // Nothing happens when editing is off; otherwise the focus call is deferred through
            // DispatcherTask instead of running inline.
            if (IsEditable)
            {
                DispatcherTask.Start(10, () =>
                {
                    Text.Focus();
                });
            }
        }

        /// <summary>
        /// 添加文字
        /// </summary>
        /// <param name="text"></param>
        public void AppendText(string text)
        {
            // Appends at the end of the document and then asks for a redraw.
            Text.AppendText(text);
            InvalidateVisual();
        }

        /// <summary>
        /// 应用文字编辑效果
        /// </summary>
        /// <param name="format"></param>
        public void ApplyFormat(FormatPainter format)
        {
            // When there is only a caret and no selected text, nothing changes.
            if (Text.Selection.IsEmpty) return;
            Text.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, format.FontFamily);
            Text.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, format.FontSize);
            Text.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, format.FontWeight);
            Text.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, format.FontStyle);
            Text.Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, format.TextDecorations);
            Text.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, format.Foreground);
            Text.Selection.ApplyPropertyValue(TextElement.BackgroundProperty, format.Background);
            // Alignment is a paragraph property, so it applies to every paragraph the selection
            // touches, not just to the selected characters.
            Text.Selection.ApplyPropertyValue(Block.TextAlignmentProperty, format.Alignment);
        }

        /// <summary>
        /// 获取文字编辑效果
        /// </summary>
        /// <returns></returns>
        public FormatPainter GetSelectionFormat()
        {
            var format = new FormatPainter();
            // Every value is read from the run that holds the selection start; if that position is
            // not inside a run, the default FormatPainter is returned unchanged.
            var run = Text.Selection.Start.Parent as Run;
            if (run != null)
            {
                var value = run.GetValue(TextElement.FontFamilyProperty);
                format.FontFamily = new FontFamily(value.ToString());
                value = run.GetValue(TextElement.FontSizeProperty);
                format.FontSize = Convert.ToDouble(value.ToString());
                // TextAlignment is an inherited property, so the run reports its paragraph's
                // value.
                value = run.GetValue(Block.TextAlignmentProperty);
                format.Alignment = (TextAlignment) value;

                value = run.GetValue(TextElement.ForegroundProperty);
                // A solid brush's string form is its color code, which ColorConverter parses back
                // into a Color used to build a fresh brush.
                var brush = ColorConverter.ConvertFromString(value.ToString());
                if (brush != null)
                {
                    format.Foreground = new SolidColorBrush((Color) brush);
                }

                value = run.GetValue(TextElement.BackgroundProperty);

                // Background is not inherited, so a run without its own background falls back to
                // the one set on its parent element.
                if (value == null)
                {
                    value = run.Parent.GetValue(TextElement.BackgroundProperty);
                }
                if (value != null)
                {
                    brush = ColorConverter.ConvertFromString(value.ToString());
                    if (brush != null)
                    {
                        // Alpha moves into Opacity: #80FF0000 becomes an opaque red brush with
                        // Opacity of about 0.5, which matches the default transparent brush with
                        // Opacity 0.
                        var color = (Color) brush;
                        var brush2 = new SolidColorBrush(Color.FromRgb(color.R, color.G, color.B));
                        brush2.Opacity = color.ScA;
                        format.Background = brush2;
                    }
                }


                value = run.GetValue(TextElement.FontWeightProperty);
                format.FontWeight = (FontWeight) value;
                value = run.GetValue(TextElement.FontStyleProperty);
                format.FontStyle = (FontStyle) value;
                value = run.TextDecorations;
                // Only underline is carried over. The run's own decorations are used if their
                // first entry is an underline; otherwise the parent's are checked the same way.
                // Any other decoration leaves the collection empty.
                if ((((TextDecorationCollection) value).Count > 0 &&
                     ((TextDecorationCollection) value)[0].Location != TextDecorationLocation.Underline) ||
                    ((TextDecorationCollection) value).Count == 0)
                {
                    value = run.Parent.GetValue(Inline.TextDecorationsProperty);
                    if (((TextDecorationCollection) value).Count > 0 &&
                        ((TextDecorationCollection) value)[0].Location ==
                        TextDecorationLocation.Underline)
                        format.TextDecorations = TextDecorations.Underline;
                }
                else
                {
                    format.TextDecorations = TextDecorations.Underline;
                }
            }
            return format;
        }

        public void Select(TextPointer start, TextPointer end)
        {
            Text.Selection.Select(start, end);
        }

        public void SelectAll()
        {
            // Returns early when the selection already covers both ends of the content; otherwise
            // it selects from the start to one symbol before ContentEnd.
            if (Text.Selection.Contains(Text.Document.ContentStart) &&
                Text.Selection.Contains(Text.Document.ContentEnd))
                return;
            Text.Selection.Select(Text.Document.ContentStart, Text.Document.ContentEnd.GetPositionAtOffset(-1));
        }

        private List<Tuple<int, int, Thickness>> GetLineSpaceData(IEnumerable<string> strings)
        {
            // Parses the strings written by GetObjectData; a null input gives an empty list.
            List<Tuple<int, int, Thickness>> tuples = new List<Tuple<int, int, Thickness>>();
            if (strings == null)
            {
                return tuples;
            }

            try
            {
                foreach (string str in strings)
                {
                    // Example: (3, 10, 0,4,0,4) loses its brackets, splits on commas into six
                    // numbers and becomes (3, 10, Thickness(0,4,0,4)); int.Parse accepts the
                    // leading spaces.
                    string[] values= str.Substring(1, str.Length-2).Split(new[] {','});
                    int startOffset = int.Parse(values[0]);
                    int endOffset = int.Parse(values[1]);
                    Thickness thickness = new Thickness(int.Parse(values[2]), int.Parse(values[3]),
                        int.Parse(values[4]), int.Parse(values[5]));
                    tuples.Add(new Tuple<int, int, Thickness>(startOffset, endOffset, thickness));
                }
            }
            catch (Exception)
            {
            }
            // If any entry fails to parse, the loop stops there: entries before it are kept and
            // the rest are dropped.
            return tuples;
        }

        public ExtensionCollection<IElement> Extensions { get; private set; }

        public virtual SaveInfo GetObjectData()
        {
            // Position is stored only as the translation part of RenderTransform, and the content
            // is stored as the full RTF string.
            var info = SaveInfoFactory.New(this);
            //组件属性
            info.SaveExtensions(Extensions);
            info.SetString("Text", RichText);
            info.SetDouble("X", RenderTransform.Value.OffsetX);
            info.SetDouble("Y", RenderTransform.Value.OffsetY);
            info.SetDouble("Width", Width);
            info.SetBoolean("IsEditable", IsEditable);
            // Invariant culture keeps number formatting the same across locales; entries are
            // joined with semicolons, the same separator SetObjectData reads them back with.
            info.SetArray("LineSpaceData", LineSpaceData.Select(x => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2},{3},{4},{5})",
                x.Item1, x.Item2, x.Item3.Left, x.Item3.Top, x.Item3.Right, x.Item3.Bottom)), ";");
            return info;
        }

        public virtual void SetObjectData(SaveInfo info)
        {
            info.LoadExtensions(Extensions);
            // Any existing transform is replaced by a pure translation built from the saved X and
            // Y, each defaulting to 0.
            RenderTransform = new MatrixTransform(new Matrix
            {
                OffsetX = info.GetDouble("X", 0),
                OffsetY = info.GetDouble("Y", 0)
            });
            Width = info.GetDouble("Width", 0);
            IsEditable = info.GetBoolean("IsEditable", true);
            // Content is loaded before LineSpaceData because the padding ranges are applied to
            // whatever document exists at the moment that property is set.
            RichText = info.GetString("Text", string.Empty);
            LineSpaceData = GetLineSpaceData(info.GetArray("LineSpaceData", ";"));
        }

        public virtual void Transform(TransformDelta delta)
        {
            var matrix = RenderTransform.Value;
            // A translation is folded into the existing matrix rather than replacing it.
            if (delta.Translation != TransformDelta.IdentityTranslation)
            {
                matrix.Translate(delta.Translation.X, delta.Translation.Y);
                RenderTransform = new MatrixTransform(matrix);
            }
            if (delta.Scale != TransformDelta.IdentityScale)
            {
                // An automatic width (NaN) is first pinned to the rendered width so the
                // multiplication has a number to work with.
                if (double.IsNaN(Width))
                {
                    Width = ActualWidth;
                }
                var previousWidth = Width;
                var destScaleX = Width*delta.Scale.X;
                Width = Math.Max(destScaleX, MinWidth);
                // This offset keeps the scale center fixed on screen. Example: OffsetX 100,
                // Center.X 300 and Scale.X 1.5 give 200 - 300 = -100, moving the left edge to 0.
                // The point that was 200 in is now 300 in, so it stays at 300.
                var reslx = delta.Center.X - matrix.OffsetX;
                var resly = delta.Center.Y - matrix.OffsetY;
                reslx = reslx - reslx*delta.Scale.X;
                resly = resly - resly*delta.Scale.Y;
                var t = new TransformDelta {Translation = new Vector(reslx, resly)};
                matrix.Append(t.ToMatrix());
                RenderTransform = new MatrixTransform(matrix);
                // Except for rotation, fonts follow the width change. The ratio uses the clamped
                // width, so a Width of 540 scaled by 0.01 is held at 20 and fonts shrink by
                // 20/540, not by 0.01.
                if (delta.TransformOperation != TransformOperation.Rotate)
                {
                    var scale = (Width/previousWidth);
                    Text.SelectAll();
                    //迭代到除了count不能循环，其他都可以
                    foreach (var element in Text.Document.Blocks.OfType<Paragraph>().Select(block => block.Inlines)
                        .SelectMany(inLines => inLines))
                    {
                        element.FontSize *= scale;
                    }
                }
            }

            // Forces layout immediately so that size readings such as ActualWidth and the bounds
            // reflect the new width.
            UpdateLayout();
        }

        public void OnTransformStarted()
        {
            IsTransforming = true;
        }

        public void OnTransformCompleted()
        {
            IsTransforming = false;
            if (Text.IsFocused)
                this.CancelOperation();
        }

        public virtual IEnumerable<SlidePoint> GetCustomizedHitTestPoints(UIElement relativeTo)
        {
            // Starts from the first position's rect and unions in the rect of every context
            // position through the document, giving a box around all the content.
            var startIndex = Text.Document.ContentStart;
            var lastRect = startIndex.GetCharacterRect(LogicalDirection.Forward);
            var formattedText = GetFormattedText(Text.Document);
            while (startIndex != null)
            {
                var rect = startIndex.GetCharacterRect(LogicalDirection.Forward);
                lastRect.Union(rect);
                startIndex = startIndex.GetNextContextPosition(LogicalDirection.Forward);
            }
            // If the union is narrower than the laid-out text width from GetFormattedText, it is
            // widened to that width.
            if (lastRect.Width < formattedText.Width)
            {
                lastRect.Width = formattedText.Width;
            }
            return PointsInRect(relativeTo, lastRect);
        }

        private IEnumerable<SlidePoint> PointsInRect(UIElement relativeTo, Rect lastRect)
        {
            // Both corners are translated from this element into relativeTo before points are
            // interpolated.
            return PointInterpolation.GetInterpolatedPoints(
                new SlideRect((SlidePoint) TranslatePoint(lastRect.TopLeft, relativeTo), (SlidePoint) TranslatePoint(lastRect.BottomRight, relativeTo)),
                10);
        }

        public void OnSelectedAlone()
        {
        }

        public event EventHandler UnSelectedAlone;

        public void OnUnselectedAlone()
        {
            // Clearing the flag here keeps MiniBarTextMode from ignoring presses after a transform
            // that ended without a call to OnTransformCompleted.
            IsTransforming = false;
            var handler = UnSelectedAlone;
            if (handler != null) handler(this, EventArgs.Empty);
        }


        /// <summary>
        /// 获取实际字体的大小
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static FormattedText GetFormattedText(FlowDocument doc)
        {
            // Builds one FormattedText over the concatenated text from GetText and applies each
            // run's font properties to that run's span of characters.
            _maxFontSize = 12; //初始最大值

            //获取实际的字符内容
            var ft = new FormattedText(GetText(doc),
                CultureInfo.CurrentCulture,
                doc.FlowDirection,
                new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch),
                doc.FontSize,
                doc.Foreground);

            int index = 0;

            //引入段落
            foreach (var element in GetRunsAndParagraphs(doc))
            {
                var run = element as Run;

                if (run != null)
                {
                    int length = run.Text.Length;

                    ft.SetFontFamily(run.FontFamily, index, length);
                    ft.SetFontSize(run.FontSize, index, length);
                    ft.SetFontStretch(run.FontStretch, index, length);
                    ft.SetFontStyle(run.FontStyle, index, length);
                    ft.SetFontWeight(run.FontWeight, index, length);
                    ft.SetForegroundBrush(run.Foreground, index, length);
                    ft.SetTextDecorations(run.TextDecorations, index, length);

                    index += length;

                    _maxFontSize = _maxFontSize > run.FontSize ? _maxFontSize : run.FontSize;
                }
                else
                {
                    // Paragraphs and line breaks advance the index by one newline, matching the
                    // newline GetText inserts. Example: paragraphs ab and c give ab, newline, c,
                    // newline, so the runs start at indexes 0 and 4.
                    index += Environment.NewLine.Length;
                }
            }

            return ft;
        }

        /// <summary>
        /// 获取当前文本内容的枚举
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
        {
            // Yields elements at their end tags in document order, so a run comes before the
            // paragraph that closes after it. Only runs, paragraphs and line breaks are yielded;
            // other elements such as spans are passed over.
            var position = doc.ContentStart;
            while (position != null)
            {
                if (position.GetPointerContext(LogicalDirection.Forward) ==
                    TextPointerContext.ElementEnd)
                {
                    var run = position.Parent as Run;
                    if (run != null)
                    {
                        yield return run;
                    }
                    else
                    {
                        var paragraph = position.Parent as Paragraph;
                        if (paragraph != null)
                        {
                            yield return paragraph;
                        }
                        else
                        {
                            var @break = position.Parent as LineBreak;
                            if (@break != null)
                            {
                                yield return @break;
                            }
                        }
                    }
                }

                position = position.GetNextContextPosition(LogicalDirection.Forward);
                // Ends the walk once a position moves beyond ContentEnd.
                if (position != null && position.CompareTo(doc.ContentEnd) > 0)
                {
                    position = null;
                }
            }
        }

        private static string GetText(FlowDocument doc)
        {
            var text = new StringBuilder();
            foreach (var element in GetRunsAndParagraphs(doc))
            {
                var run = element as Run;
                // Each non-run element becomes one newline, which keeps character positions
                // aligned with the indexes GetFormattedText uses.
                text.Append(run == null ? Environment.NewLine : run.Text);
            }

            return text.ToString();
        }

        /// <summary>
        /// 改变选中时
        /// </summary>
        public event RoutedEventHandler SelectChanged;

        private void OnTextSelectionChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            // Re-raises the box's selection change with this element as the sender.
            var handler = SelectChanged;
            if (handler != null) handler(this, routedEventArgs);
        }

        private void Text_StylusDown(object sender, StylusDownEventArgs e)
        {
            if (IsEditable)
            {
                // Marking the stylus press as handled while editing stops the routed event here,
                // so handlers further up that do not ask for handled events skip it.
                e.Handled = true;
            }
        }

        #region 碰撞检测

        public virtual SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            // Measuring with unlimited space makes the text box's DesiredSize reflect its full
            // content height. relativeTo is not used: the bounds come straight from the
            // translation offset, Width and that height.
            Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new SlideRect(RenderTransform.Value.OffsetX, RenderTransform.Value.OffsetY, Width,
                Text.DesiredSize.Height);
        }

        #endregion
        #region 编辑

        /// <summary>
        /// 文本开始编辑
        /// </summary>
        public event EditStartEventHandler EditStart
        {
            add { AddHandler(EditStartEvent, value); }
            remove { RemoveHandler(EditStartEvent, value); }
        }

        /// <summary>
        /// 文本编辑开始后引发事件EditStartEvent
        /// </summary>
        protected void RichTextGotFocus(object sender, RoutedEventArgs e)
        {
            // Taken before any keystroke changes the content, so handlers of both edit events see
            // the state from before this editing session.
            _dataBeforeEdit = GetObjectData();

            EditEventArgs newEventArgs = new EditEventArgs(_dataBeforeEdit);
            newEventArgs.RoutedEvent = EditStartEvent;
            RaiseEvent(newEventArgs);
        }


        /// <summary>
        /// 文本编辑器得到新数据的时候
        /// </summary>
        public event EditCompleteEventHandler EditComplete
        {
            add { AddHandler(EditCompleteEvent, value); }
            remove { RemoveHandler(EditCompleteEvent, value); }
        }

        /// <summary>
        /// 失去焦点之后引发事件EditCompleteEvent
        /// </summary>
        protected void RichTextLostFocus(object sender, RoutedEventArgs e)
        {
            // Passes on the same snapshot taken on focus, then drops it so that GetDataBeforeEdit
            // returns null outside an edit.
            EditEventArgs newEventArgs = new EditEventArgs(_dataBeforeEdit);
            newEventArgs.RoutedEvent = EditCompleteEvent;
            RaiseEvent(newEventArgs);
            _dataBeforeEdit = null;
        }

        #endregion

        /// <summary>
        /// Empty hook wired to the box's TextChanged event; subclasses override it to react to
        /// content changes.
        /// </summary>
        protected virtual void OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
        }
    }

    /// <summary>
    /// Carries the saved state from before an edit; whoever raises it sets RoutedEvent to
    /// EditStartEvent or EditCompleteEvent.
    /// </summary>
    public class EditEventArgs : RoutedEventArgs
    {
        public EditEventArgs(SaveInfo dataBeforeEdit)
        {
            DataBeforeEdit = dataBeforeEdit;
        }

        /// <summary>
        /// 存储对象编辑前的原始数据
        /// 获取编辑前的数据(用于UNDO之用, 因为CLR事件或者FRAMEWORK事件只能在引发它的类中引发调用)
        /// 由于编辑不会甚至段内容不会产生多个对象， 因此此数据应该是第一次修改前的数据
        /// </summary>
        public SaveInfo DataBeforeEdit { get; private set; }
    }
}
