// Stand-in for the WPF ink analysis library (IAWinFX, namespace System.Windows.Ink), an operating-system
// handwriting recogniser that cannot be had here. It holds only the members Sytazo.Paint's
// NewTabletKitRecognizerAdapter calls. It recognises nothing: Analyze reports no success, and the adapter
// then answers "no recognition".
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Ink
{
    public enum StrokeType
    {
        Writing = 1,
    }

    public class AnalysisStatus
    {
        internal AnalysisStatus(bool successful)
        {
            Successful = successful;
        }

        public bool Successful { get; }
    }

    public class AnalysisAlternate
    {
        public string RecognizedString { get; } = string.Empty;
    }

    public class AnalysisAlternateCollection : IEnumerable
    {
        private readonly List<AnalysisAlternate> _alternates = new List<AnalysisAlternate>();

        public IEnumerator GetEnumerator() => _alternates.GetEnumerator();
    }

    public class InkAnalyzer : IDisposable
    {
        private readonly StrokeCollection _strokes = new StrokeCollection();

        public void AddStrokes(StrokeCollection strokes) => _strokes.Add(strokes);

        public void SetStrokesType(StrokeCollection strokes, StrokeType strokeType)
        {
        }

        public void SetStrokesLanguageId(StrokeCollection strokes, int languageId)
        {
        }

        /// <summary>No recogniser is installed, so analysis never succeeds.</summary>
        public AnalysisStatus Analyze() => new AnalysisStatus(false);

        public AnalysisAlternateCollection GetAlternates() => new AnalysisAlternateCollection();

        public string GetRecognizedString() => string.Empty;

        public void Dispose() => _strokes.Clear();
    }
}
