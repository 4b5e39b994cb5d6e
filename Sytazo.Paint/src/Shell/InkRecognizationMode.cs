/*
 * A pen mode that turns handwriting into text. Each finished stroke becomes an Ink element and is
 * queued. Lifting the pen starts a 500 ms timer and putting it down again stops it, so recognition
 * waits for a pause. When the timer fires, the queued strokes are recognized together as Chinese
 * and replaced by one text element per character, laid on a grid sized from the strokes' height,
 * and the swap is recorded in the undo history. OnSwitchOn must run before any pen input, since it
 * creates the timer and reads the ink settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Inks;
using static Sytazo.Paint.Inks.InkSynchronizer;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Windows.Media;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Shell
{
    public class InkRecognizationMode : SoftPenInputFromBoardWritingMode
    {
        /// <summary>
        /// Inks written since the last recognition; emptied by each tick that finds any, and on
        /// switch-off.
        /// </summary>
        private readonly List<Inks.Ink> _toRecognizationInks = new List<Inks.Ink>();

        private InkBoardSettings _inkBoardSetting;

        private DispatcherTimer _recognizationTimer;

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();
            _inkBoardSetting = GetBoard().GetSettings<InkBoardSettings>();
            _recognizationTimer = new DispatcherTimer();
            _recognizationTimer.Tick += RecognizationTimer_Tick;
            _recognizationTimer.Interval = TimeSpan.FromMilliseconds(500);
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            base.OnDeviceDown(e);
            // Stopping here means the 500 ms wait restarts from the next pen lift, so strokes
            // written in quick succession go into one batch.
            _recognizationTimer.Stop();
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            base.OnDeviceUp(e);
            _recognizationTimer.Start();
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            _recognizationTimer.Stop();
            _toRecognizationInks.Clear();
        }

        protected override Element StrokeSynchronizerToElement(StrokeSynchronizer synchronizer)
        {
            Inks.Ink ink = base.StrokeSynchronizerToElement(synchronizer) as Inks.Ink;
            _toRecognizationInks.Add(ink);
            return ink;
        }

        private void RecognizationTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped at once, so it fires only once per pen lift and starts again
            // only at the next OnDeviceUp.
            _recognizationTimer.Stop();
            if (_toRecognizationInks.Any())
            {
                StrokeCollection strokeCollection = new StrokeCollection(
                    _toRecognizationInks.Select(x => x.InnerStroke));
                string recognizedText = InkRecognizationService.Recognize(strokeCollection, "zh-CNS");
                // A null or empty result leaves the inks on the slide, but the queue is still
                // cleared below, so those strokes are not recognized again.
                if (!string.IsNullOrEmpty(recognizedText))
                {
                    var textElements = GetTextElement(strokeCollection, recognizedText);
                    CurrentSlide.Add(textElements);
                    CurrentSlide.Remove(_toRecognizationInks);
                    // Both changes are recorded as one combined operation, so the history holds a
                    // single entry for the swap.
                    GetBoard().UndoRedoProvider.Insert(
                        new ElementCombinationOperation(CurrentSlide,
                            new AddElementsOperation(CurrentSlide, textElements),
                            new RemoveElementsOperation(CurrentSlide, _toRecognizationInks)));
                }

                _toRecognizationInks.Clear();
            }
        }

        //根据笔迹获取合适的文字

        public Dictionary<int, (int capHeight, int wide)> PredefinedFontSizeValues = new Dictionary<int, (int capHeight, int wide)>
        {
            { 25, (32, 25) }, { 50, (65, 50) }, { 75, (97, 75) }, { 100, (130, 100) },
            { 150, (195, 150) }, { 200, (260, 200) }, { 300, (390, 300) }, { 400, (520, 400) },
        };

        private List<TextBlockElement> GetTextElement(StrokeCollection strokeCollection, string text)
        {
            var textBlockElements = new List<TextBlockElement>();
            // The bounds cover all queued strokes together, so one font size and one starting
            // point serve the whole text.
            var boundRect = strokeCollection.GetBounds();
            var fontSize = GetFontSizeByStrokeHeight(boundRect.Height, GetBoard().ContentScale);

            // Every size GetFontSizeByStrokeHeight returns (25, 50, 75, 100, 150, 200, 300, 400)
            // is a key here, so the lookup always finds an entry. In each entry, wide equals the
            // font size and capHeight is about 1.3 times it.
            var wide = PredefinedFontSizeValues[fontSize].wide;
            var firstCharPosition = GetFirstCharPosition(boundRect, fontSize);
            foreach (var ch in text)
            {
                var textElement = new TextBlockElement(ch.ToString());
                textElement.TextBlock.Foreground = new SolidColorBrush(_inkBoardSetting.InkColor);
                textElement.TextBlock.FontWeight = FontWeights.Light;
                textElement.TextBlock.FontSize = fontSize;
                textElement.Location = firstCharPosition;
                textBlockElements.Add(textElement);
                // Point is a value type, so each element keeps the position it was given while the
                // next character moves one column right. For example, with font 100 and a start at
                // X 200, three characters sit at 200, 300 and 400.
                firstCharPosition.X += wide;
            }

            return textBlockElements;
        }

        /// <summary>
        /// 按照笔迹高度获取合适新建textelement的字体大小
        /// </summary>
        /// <param name="strokeHeight">笔迹高度</param>
        /// <param name="scale">按照board</param>
        /// <returns></returns>
        private int GetFontSizeByStrokeHeight(double strokeHeight, double scale)
        {
            // The stroke height is scaled by 0.8. The board's content scale then picks a band
            // (below 0.75, below 1.5, below 3.0, or above), and the height picks a size within
            // that band; larger scales give smaller fonts for the same stroke. For example, a
            // stroke 150 high at scale 1.0 becomes 120, which is at most 140 in the below-1.5
            // band, so the size is 100.
            var height = strokeHeight * 0.8;

            return height switch
            {
                <= 140 when scale < 0.75 => 100,
                <= 280 when scale < 0.75 => 200,
                <= 420 when scale < 0.75 => 300,
                _ when scale < 0.75 => 400,
                <= 70 when scale < 1.5 => 50,
                <= 140 when scale < 1.5 => 100,
                <= 210 when scale < 1.5 => 150,
                _ when scale < 1.5 => 200,
                <= 35 when scale < 3.0 => 25,
                <= 70 when scale < 3.0 => 50,
                <= 105 when scale < 3.0 => 75,
                _ when scale < 3.0 => 100,
                <= 35 => 25,
                _ => 50
            };
        }

        private Point GetFirstCharPosition(Rect bounds, int fontSize)
        {
            // Snaps the first character to a grid: X to multiples of wide, Y to multiples of
            // capHeight. Because the rounding floors, adding wide / 2 (integer division, 12
            // for 25) rounds X to the nearest column. For example, with font 100, left 230 gives
            // 280, which floors to 200, and centre Y 300 gives 300 / 130 = 2.3, which floors to
            // 260.
            var (capHeight, wide) = PredefinedFontSizeValues[fontSize];
            var left = bounds.Left + wide / 2;
            var middle = Geometry2D.Center(bounds).Y;

            var normalizeLeft = Math.Floor(left / wide) * wide;
            var normalizeMiddle = Math.Floor(middle / capHeight) * capHeight;
            return new Point
            {
                X = normalizeLeft,
                Y = normalizeMiddle
            };
        }
    }
}
