/*
 * Recognizes handwriting by saving WPF strokes as ink data, loading that data into a Microsoft.Ink
 * Ink object and running the default recognizer for the given language. The overloads that take
 * point collections convert them with PointsToStrokesConverter and then call the stroke overloads.
 * The alternates path first merges all strokes into one stroke, while Recognize passes the strokes
 * through as they are. Any exception is swallowed, so failure, empty input and a recognizer error
 * all come back as null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Ink;
using Recognizer = Microsoft.Ink.Recognizer;
using Stroke = System.Windows.Ink.Stroke;

namespace Sytazo.Paint.Shell
{
    internal class OldTabletKitRecognizerAdapter : IRecognizerAdapter
    {
        public IEnumerable<string> GetRecognizationAlternates(IEnumerable<PointCollection> pointsEnumerable, string language)
        {
            return GetRecognizationAlternates(PointsToStrokesConverter.ConvertTo(pointsEnumerable), language);
        }

        public IEnumerable<string> GetRecognizationAlternates(StrokeCollection strokes, string language)
        {
            try
            {
                // An empty collection returns null here; a null collection throws inside Any,
                // which the catch below turns into null as well.
                if (strokes.Any() == false)
                {
                    return null;
                }

                // All strokes are joined, in order, into one stroke, so the recognizer sees a
                // single continuous trace; for example, strokes of 10 and 15 points become one
                // stroke of 25 points.
                StylusPointCollection stylusPoints = new StylusPointCollection();
                foreach (var stroke in strokes)
                {
                    stylusPoints.Add(new StylusPointCollection(stroke.StylusPoints));
                }
                StrokeCollection inkStrokes = new StrokeCollection() { new Stroke(stylusPoints) };
                var recognitionResult = RecognizeInternal(inkStrokes, language);
                if (recognitionResult != null)
                {
                    // The alternates are turned into strings and copied into a list, so the result
                    // does not depend on the recognition result afterwards.
                    return recognitionResult.GetAlternatesFromSelection().Cast<RecognitionAlternate>().Select(recognitionAlternate => recognitionAlternate.ToString()).ToList();
                }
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
                var recognitionResult = RecognizeInternal(strokes, language);
                if (recognitionResult != null)
                {
                    // Only the best-ranked alternate is returned.
                    return recognitionResult.TopAlternate.ToString();
                }
            }
            catch
            {
            }

            return null;
        }
        private RecognitionResult RecognizeInternal(StrokeCollection strokes, string language)
        {
            // Guarding here lets the Recognize overload pass null or empty input without special
            // handling.
            if (strokes == null || strokes.Count == 0)
            {
                return null;
            }
            MemoryStream stream = new MemoryStream();
            // The strokes are saved in Ink Serialized Format; ToArray copies the whole buffer
            // whatever the stream position, so no rewind is needed before Load.
            strokes.Save(stream);

            // Ink now will have the strokes
            Microsoft.Ink.Ink ink = new Microsoft.Ink.Ink();
            ink.Load(stream.ToArray());

            var recognizers = new Recognizers();
            var defaultRecognizier = recognizers.GetDefaultRecognizer(LanguageConstants.GetLanguageId(language));

            using (RecognizerContext context = defaultRecognizier.CreateRecognizerContext())
            {
                // No recognition flags are set.
                context.RecognitionFlags = RecognitionModes.None;
                context.Strokes = ink.Strokes;

                RecognitionStatus status;
                RecognitionResult result = context.Recognize(out status);
                // Any status other than NoError discards the result.
                return status == RecognitionStatus.NoError ? result : null;
            }
        }
    }
}
