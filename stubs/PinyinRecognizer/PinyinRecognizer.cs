// Stand-in for the pinyin handwriting recogniser, an outside recognition engine that cannot be had here.
// It recognises nothing: Recognize answers null, which InkRecognizationService's callers take as "no
// recognition", as they do for the other recognisers.
using System.Windows.Ink;

namespace Sytazo.Paint.Shell
{
    public class PinyinRecognizer
    {
        public string Recognize(StrokeCollection strokes)
        {
            return null;
        }
    }
}
