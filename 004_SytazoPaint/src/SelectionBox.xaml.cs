/*
 * Shows the handles of a selection box for a set of elements and hides each handle whose transform
 * the selection does not permit. Assigning SelectedElements stores the list, lets subclasses react
 * through SetSelectedElements, then sets handle visibility from the permitted transforms. While a
 * transform runs, the box is made invisible, and its opacity is restored afterward.
 */
using Sytazo.Linq;
using Sytazo.Windows;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint
{
    public partial class SelectionBox : ISelectionBox
    {
        private IList<Element> _selectedElements;

        public SelectionBox()
        {
            InitializeComponent();
            RotationHandle.Cursor = CursorCreator.Create(CursorStyle.Rotate);
        }

        public bool IsFullCovered
        {
            // The translate handle counts as covering the whole box when it has a background. A
            // transparent brush keeps it invisible but still hit-testable, while a null background
            // does not take hits.
            get { return TranslateHandle.Background != null; }
            set { TranslateHandle.Background = value ? System.Windows.Media.Brushes.Transparent : null; }
        }

        public virtual void TransformStarted(TransformRoutedEventArgs args)
        {
            this.Opacity = 0;
        }

        public virtual void TransformCompleted(TransformRoutedEventArgs args)
        {
            // ClearValue restores whatever opacity a style or template supplies, rather than
            // forcing it to 1.
            this.ClearValue(OpacityProperty);
        }

        public IList<Element> SelectedElements
        {
            get { return _selectedElements; }
            set
            {
                _selectedElements = value;
                // Subclasses see the new list before the handle panels are updated.
                SetSelectedElements(value);
                PermittedTransforms transforms = value.GetPermittedTransform();

                // Corner Scale
                bool canScale = transforms.HasFlag(PermittedTransforms.CornerScale);
                bool canCenterScale = transforms.HasFlag(PermittedTransforms.CenterScale);
                bool canRotate = transforms.HasFlag(PermittedTransforms.Rotate);
                bool canTranslate = transforms.HasFlag(PermittedTransforms.Translate);

                CornerScalePanel.Visibility = canScale ? Visibility.Visible : Visibility.Hidden;
                CenterScalePanel.Visibility = canCenterScale ? Visibility.Visible : Visibility.Hidden;
                TranslateHandle.Visibility = canTranslate ? Visibility.Visible : Visibility.Hidden;
                RotationPanel.Visibility = canRotate ? Visibility.Visible : Visibility.Hidden;
                // The fixed ratio flag hides the center scale handles even when center scaling is
                // permitted, which leaves only corner scaling.
                if (transforms.HasFlag(PermittedTransforms.FixedRatioFlag))
                {
                    CenterScalePanel.Visibility = Visibility.Hidden;
                }
            }
        }

        protected virtual void SetSelectedElements(IList<Element> value)
        {
        }
    }
}
