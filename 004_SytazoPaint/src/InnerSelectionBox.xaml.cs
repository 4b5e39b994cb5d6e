/*
 * Selection box whose look comes from its XAML. SelectedElements is a plain stored property, and
 * setting it triggers no update.
 */
using System.Collections.Generic; 
using System.Windows; 
using Sytazo.Windows.Input; 
using Sytazo.Windows.TextEditor;

 
namespace Sytazo.Paint
{
    public partial class InnerSelectionBox : BoardUnitBox, IInnerSelectionBox, ISelectionBox
    {
        public InnerSelectionBox()
        {
            InitializeComponent();
        }

        public IList<Element> SelectedElements { get; set; }
    }
} 
