/*
 * A selection box that refuses every transform: TransformElements hands the old bounds and
 * rotation straight back as the actual result, so a requested move, resize or rotate never takes
 * effect.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Sytazo.Paint
{
    public partial class LockingSelectionBox : ISelectionBox
    {
        public LockingSelectionBox()
        {
            InitializeComponent();
        }

        public IList<Element> SelectedElements { get; set; }

        public void TransformElements(System.Windows.Rect oldBounds, System.Windows.Rect newBounds, double oldRotation, double newRotation, out System.Windows.Rect actualBounds, out double actualRotation)
        {
            actualBounds = oldBounds;
            actualRotation = oldRotation;
        }
    }
}
