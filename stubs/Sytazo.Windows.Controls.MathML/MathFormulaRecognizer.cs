// Stand-in for the handwriting math recogniser, a wrapper of the Windows Math Input Panel that cannot be had here.
// It shows a window with the given title that says so, and never raises RecognizedExpression.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Windows.Controls.MathML
{
    /// <summary>
    /// A handwriting panel that raises <see cref="RecognizedExpression"/> with the C# expression it recognised.
    /// </summary>
    public class MathFormulaRecognizer
    {
        private readonly Window _window;

        public MathFormulaRecognizer()
        {
            _window = new Window
            {
                Width = 400,
                Height = 200,
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new TextBlock
                {
                    Margin = new Thickness(12),
                    TextWrapping = TextWrapping.Wrap,
                    Text = "Handwriting recognition needs the Windows Math Input Panel, which is not available."
                }
            };
            // Closing only hides the panel, so it can be shown again.
            _window.Closing += (s, e) =>
            {
                e.Cancel = true;
                _window.Hide();
            };
        }

        /// <summary>
        /// Raised with the recognised expression.
        /// </summary>
        public event Action<string> RecognizedExpression;

        public void Show()
        {
            _window.Show();
        }

        public void Hide()
        {
            _window.Hide();
        }

        public void UpdateTitle(string title)
        {
            _window.Title = title;
        }
    }
}
