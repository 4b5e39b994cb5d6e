using System.Windows;

namespace Sytazo.Start
{
    /// <summary>
    /// The main window: it hosts the whiteboard.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
