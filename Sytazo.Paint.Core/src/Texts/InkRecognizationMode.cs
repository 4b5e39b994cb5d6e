/*
 * Puts a transparent InkCanvas over the board and turns handwriting into text. Each stroke change
 * is copied into a private collection and restarts a 600 ms timer, and pressing the left button
 * stops it, so recognition waits for a pause in writing. When the timer fires, the collected
 * strokes are recognized in RecognizeLanguage. Any result other than empty or "." becomes a
 * RichTextElement at the strokes' position, and that element is added to the slide and to the undo
 * history. The canvas is then cleared for the next word.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Windows.Threading;
using Sytazo.Paint.Histories;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Texts
{
    public class InkRecognizationMode : Mode2
    {
        public string RecognizeLanguage { get; set; }
        public double InkThickness { get; set; }
        public Color InkColor { get; set; }
        public string FontFamily { get; set; }
        public Cursor InkCursor { get; set; }
        public List<int> FontSizeList { get; set; }

        private DispatcherTimer _inkTimer;
        private Adorner _adorner;
        private InkCanvas _inkCanvas;

        private readonly StrokeCollection _collectedStrokes = new StrokeCollection();

        public InkRecognizationMode()
        {
            RecognizeLanguage = "zh-CHS";
            InkColor = Colors.Black;
            InkThickness = 3;
            // The font is chosen from RecognizeLanguage only here, so setting RecognizeLanguage
            // later leaves FontFamily unchanged.
            FontFamily = RecognizeLanguage == "zh-CHS" ? "宋体" : "Arial";
            // Must stay in ascending order, because OnInkRecognized snaps the measured size by
            // walking adjacent pairs.
            FontSizeList = new List<int>() { 16, 24, 36, 48, 64, 72, 100, 128, 150, 200, 250 };
        }
        
        protected override void OnSwitchOn()
        {
            _inkTimer = new DispatcherTimer();
            _inkTimer.Tick += InkTimerTick;
            // This 600 ms of no stroke changes is the pause that counts as the end of a word.
            _inkTimer.Interval = new TimeSpan(0, 0, 0, 0, 600);
            // The canvas takes the board's ActualWidth and ActualHeight once, at switch-on.
            _inkCanvas = InitializeInkCanvas();
            _adorner = new ContentAdorner(AttachedBoard.EventSource) { Content = _inkCanvas };
            _adorner.Cover(AttachedBoard.EventSource);
        }

        protected override void OnSwitchOff()
        {
            // Stopping the timer keeps a pending tick from recognizing strokes after the mode is
            // switched off.
            _inkTimer.Stop();
            _adorner.Uncover();
            _adorner = null;
        }

        private InkCanvas InitializeInkCanvas()
        {
            var inkCanvas = new InkCanvas
            {
                EditingMode = InkCanvasEditingMode.Ink,
                Width = AttachedBoard.ActualWidth,
                Height = AttachedBoard.ActualHeight,
                Background = Brushes.Transparent,
                DefaultDrawingAttributes =
                {
                    Height = InkThickness,
                    Width = InkThickness,
                    Color = InkColor
                },
                UseCustomCursor = true,
                Cursor = InkCursor
            };

            // A new pen-down cancels a pending tick, so strokes that belong together are
            // recognized as one group.
            inkCanvas.PreviewMouseLeftButtonDown += (s, e) => _inkTimer.Stop();
            // This also fires when InkTimerTick clears the canvas, with every stroke in e.Removed.
            // Those strokes leave _collectedStrokes and the timer restarts, and the next tick
            // finds the collection empty and returns.
            inkCanvas.Strokes.StrokesChanged += (s, e) =>
                {
                    if (_inkTimer.IsEnabled)
                    {
                        _inkTimer.Stop();
                    }

                    _collectedStrokes.Add(e.Added);
                    _collectedStrokes.Remove(e.Removed);

                    _inkTimer.Start();
                };
            // Drops strokes left over from an earlier switch-on.
            _collectedStrokes.Clear();
            return inkCanvas;
        }

        //可以在用户写字时重置拼写匹配规则
        public virtual void RenewInkRecognizationParameters()
        {
            //override this method to do extra operation when user start a new write-to-recognize
        }

        private void InkTimerTick(object sender, EventArgs e)
        {
            // Stopping at once makes each pause produce one recognition pass.
            _inkTimer.Stop();

            if (!_collectedStrokes.Any())
            {
                return;
            }

            RenewInkRecognizationParameters();
            var recognizeString = InkRecognizationService.Recognize(_collectedStrokes, RecognizeLanguage);

            // An empty result or a lone "." adds no text, but the strokes are still cleared below.
            if (!string.IsNullOrEmpty(recognizeString) && !recognizeString.Equals("."))
            {
                var strokesBounds = _collectedStrokes.GetBounds();
                OnInkRecognized(strokesBounds, recognizeString);
            }

            // Strokes are removed whether or not text was produced, so unrecognized ink does not
            // stay on screen.
            _inkCanvas.Strokes.Clear();
        }

        protected virtual void OnInkRecognized(Rect strokesBounds, string recognizeString)
        {
            var boardState = AttachedBoard.State;
            
            // The stroke height is divided by the board's PantographRatio. For example, strokes 60
            // high at ratio 1 give 60 before snapping.
            double fontSize = strokesBounds.Height / boardState.PantographRatio;

            //每个FontSize转换为Point后 和因缩放产生的Size都不一样。比如 16Px是11.95pt. 于是只能通过数学的方法转换。
            //太麻烦了,用一个list吧...
            for (int i = 0; i < FontSizeList.Count - 1; i++)
            {
                // Integer midpoint of a neighbouring pair, such as (64+72)/2 = 68. Continuing the
                // example, 60 passes 56 at the 48/64 pair and falls below 68, so it becomes 64. A
                // value of 300 passes every midpoint, and at the last pair it is set to 250.
                int median = (FontSizeList[i] + FontSizeList[i + 1]) / 2;
                if (fontSize < median)
                {
                    fontSize = FontSizeList[i];
                    break;
                }
                if (fontSize > median && i >= FontSizeList.Count - 2)
                {
                    fontSize = FontSizeList.Last();
                }
            }

            var inkFormat = new FormatPainter
                {
                    FontFamily = new FontFamily(FontFamily),
                    FontSize = fontSize,
                    Foreground = new SolidColorBrush(InkColor)
                };

            var location = strokesBounds.Location.ToSlidePoint(AttachedBoard.State);
            var contentWidth = recognizeString.GetFormattedTextWidth(fontSize, FontFamily);
            // The width is the measured text width plus 10 percent.
            var richTextElement = new RichTextElement(location.X* AttachedBoard.State.PantographRatio, contentWidth*1.1)
                {
                    PlainText = recognizeString
                };

            // The whole document is selected so the format reaches every character. The selection
            // is then collapsed to the end so the caret sits after the text.
            richTextElement.Select(richTextElement.Text.Document.ContentStart, richTextElement.Text.Document.ContentEnd);
            richTextElement.ApplyFormat(inkFormat);
            richTextElement.Select(richTextElement.Text.Document.ContentEnd, richTextElement.Text.Document.ContentEnd);
            richTextElement.Translate(location.X, location.Y);

            CurrentSlide.Add(richTextElement);
            // Recorded after the element is added to the slide, so undo removes an element that is
            // already present.
            UndoRedo.Insert(new AddElementsOperation(CurrentSlide, richTextElement, false));
        }
    }
}
