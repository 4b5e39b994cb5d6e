// Stand-in for the Tablet PC SDK (Microsoft.Ink) handwriting recogniser, which is an operating-system
// component that cannot be had here. It holds only the members Sytazo.Paint's OldTabletKitRecognizerAdapter calls.
// No recogniser is installed: Recognizers.GetDefaultRecognizer throws, as it does on a machine without the
// Tablet PC components, and the adapter then answers "no recognition".
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Ink
{
    public class Ink
    {
        public Strokes Strokes { get; } = new Strokes();

        /// <summary>This stand-in does not decode the serialized ink.</summary>
        public void Load(byte[] inkData)
        {
        }
    }

    public class Strokes
    {
    }

    public class Recognizers
    {
        public Recognizer GetDefaultRecognizer(int languageId)
        {
            throw new InvalidOperationException($"No handwriting recogniser is installed for language {languageId}.");
        }
    }

    public class Recognizer
    {
        public RecognizerContext CreateRecognizerContext() => new RecognizerContext();
    }

    [Flags]
    public enum RecognitionModes
    {
        None = 0,
    }

    public enum RecognitionStatus
    {
        NoError = 0,
        NoInk = 1,
    }

    public class RecognizerContext : IDisposable
    {
        public RecognitionModes RecognitionFlags { get; set; }

        public Strokes Strokes { get; set; }

        public RecognitionResult Recognize(out RecognitionStatus recognitionStatus)
        {
            recognitionStatus = RecognitionStatus.NoInk;
            return null;
        }

        public void Dispose()
        {
        }
    }

    public class RecognitionResult
    {
        public RecognitionAlternate TopAlternate { get; } = new RecognitionAlternate(string.Empty);

        public RecognitionAlternates GetAlternatesFromSelection() => new RecognitionAlternates();
    }

    public class RecognitionAlternate
    {
        private readonly string _text;

        public RecognitionAlternate(string text)
        {
            _text = text;
        }

        public override string ToString() => _text;
    }

    public class RecognitionAlternates : IEnumerable
    {
        private readonly List<RecognitionAlternate> _alternates = new List<RecognitionAlternate>();

        public IEnumerator GetEnumerator() => _alternates.GetEnumerator();
    }
}
