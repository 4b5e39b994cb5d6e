/*
 * Adapts an ink analyzer to the recognizer interface. AnalyzeInternal registers the strokes as
 * writing in the requested language and returns the analyzer only when analysis succeeds.
 * Recognize reads the recognized string from it, and GetRecognizationAlternates reads the
 * alternates. Empty input, a failed analysis or any exception yields null, which lets the service
 * move on to its next adapter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Core;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Shell
{
    class NewTabletKitRecognizerAdapter : IRecognizerAdapter
    {
        public IEnumerable<string> GetRecognizationAlternates(IEnumerable<PointCollection> pointsEnumerable,
            string language)
        {
            StrokeCollection stokes = new StrokeCollection();
            // Each point collection becomes its own stroke here, while the Recognize overload uses
            // PointsToStrokesConverter instead.
            foreach (var stroke in pointsEnumerable.Select(points => new Stroke(new StylusPointCollection(points))))
            {
                stokes.Add(stroke);
            }

            return GetRecognizationAlternates(stokes, language);
        }

        public IEnumerable<string> GetRecognizationAlternates(StrokeCollection strokes, string language)
        {
            try
            {
                if (!strokes.Any()) return null;
                // The points of all strokes are joined in order into a single stroke before
                // analysis, so alternates are computed for the handwriting as one stroke.
                StylusPointCollection stylusPointCollection = new StylusPointCollection();

                foreach (var st in strokes)
                {
                    stylusPointCollection.Add(new StylusPointCollection(st.StylusPoints));
                }

                StrokeCollection strokeCollection = new StrokeCollection { new Stroke(stylusPointCollection) };

                using InkAnalyzer inkAnalyzer = AnalyzeInternal(strokeCollection, language);
                if (inkAnalyzer == null) return null;
                var alternates = inkAnalyzer.GetAlternates();
                return alternates.OfType<AnalysisAlternate>().Select(alt => alt.RecognizedString);
            }
            catch
            {
            }

            return null;
        }

        public string Recognize(IEnumerable<PointCollection> pointsEnumerable, string language)
        {
            return Recognize(PointsToStrokesConverter.ConvertTo(pointsEnumerable), language);
        }

        public string Recognize(StrokeCollection strokes, string language)
        {
            try
            {
                using InkAnalyzer inkAnalyzer = AnalyzeInternal(strokes, language);
                // The analyzer is disposed at the end of the using scope, after the string has
                // been read.
                if (inkAnalyzer != null)
                {
                    return inkAnalyzer.GetRecognizedString();
                }
            }
            catch
            {
            }

            return null;
        }

        private static InkAnalyzer AnalyzeInternal(StrokeCollection strokes, string language)
        {
            // Null or empty strokes return null without creating an analyzer.
            if (strokes == null || strokes.Count == 0)
                return null;

            // 加载自动识别引擎，创建分析对象
            var inkAnalyzer = new InkAnalyzer();
            // 添加到分析框架，必须添加，识别才有效
            inkAnalyzer.AddStrokes(strokes);

            // 设置笔画类型为书写
            inkAnalyzer.SetStrokesType(strokes, StrokeType.Writing);

            //设置笔画语言
            inkAnalyzer.SetStrokesLanguageId(strokes, LanguageConstants.GetLanguageId(language));

            // An unsuccessful status returns null, so callers treat it the same as empty input.
            var status = inkAnalyzer.Analyze();
            if (status.Successful)
            {
                return inkAnalyzer;
            }

            return null;
        }
    }
}
