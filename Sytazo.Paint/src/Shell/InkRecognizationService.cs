/*
 * Front door for handwriting recognition, asking each available recognizer adapter in turn. The
 * static constructor fills the adapter list once, old kit first, then new. An adapter whose
 * construction throws is simply left out. Pinyin recognition goes to its own recognizer instead of
 * the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;


namespace Sytazo.Paint.Shell
{
    public static class InkRecognizationService
    {
        private static readonly List<IRecognizerAdapter> Recognizers = new List<IRecognizerAdapter>();

        static InkRecognizationService()
        {
            
            try
            {
                Recognizers.Add(new OldTabletKitRecognizerAdapter());
            }
            catch
            {
            }
            try
            {
                Recognizers.Add(new NewTabletKitRecognizerAdapter());
            }
            catch
            {
            }
        }

        /// <summary>
        /// 识别出获取替换文本的选项
        /// </summary>
        /// <param name="pointsEnumerable"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetRecognizationAlternates(
            IEnumerable<PointCollection> pointsEnumerable, string language)
        {
            // Point collections are converted to strokes and passed on to the stroke overload.
            return GetRecognizationAlternates(PointsToStrokesConverter.ConvertTo(pointsEnumerable), language);
        }

        public static IEnumerable<string> GetRecognizationAlternates(StrokeCollection strokes, string language)
        {
            // Select is lazy, so FirstOrDefault calls the adapters in list order only until one
            // returns non-null; with no adapters, or when all return null, the result is null.
            return Recognizers.Select(recognizer => recognizer.GetRecognizationAlternates(strokes, language))
                .FirstOrDefault(results => results != null);
        }

        public static string Recognize(StrokeCollection strokes, string language)
        {
            return Recognizers.Select(recognizer => recognizer.Recognize(strokes, language)).FirstOrDefault(
                text => text != null);
        }

        public static string Recognize(IEnumerable<PointCollection> pointsEnumerable, string language)
        {
            return Recognize(PointsToStrokesConverter.ConvertTo(pointsEnumerable), language);
        }

        public static string RecognizePinyin(IEnumerable<PointCollection> pointsEnumerable)
        {
            return RecognizePinyin(PointsToStrokesConverter.ConvertTo(pointsEnumerable));
        }

        public static string RecognizePinyin(StrokeCollection strokes)
        {
            // A new PinyinRecognizer is made for every call, and the adapter list is not used.
            PinyinRecognizer recognizer = new PinyinRecognizer();
            return recognizer.Recognize(strokes);
        }
    }
}
