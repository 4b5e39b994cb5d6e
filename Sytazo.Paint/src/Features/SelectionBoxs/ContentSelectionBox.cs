/*
 * Frames the selected elements and shows or hides its scale, translate and rotate handles
 * according to the transforms the selection permits. A selection may be set before the template
 * exists; the setter then only stores it. OnApplyTemplate resolves the named parts, registers the
 * template root as the single logical child, and replays the stored selection. The box becomes
 * invisible while a transform runs and gets its opacity back when the transform completes.
 */
using Sytazo.Diagnostics.Annotations;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Paint.Framework.Automation.Peers;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    [TemplatePart(Name = "PART_CornerScalePanel", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_CenterScalePanel", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_TranslateHandle", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_RotationPanel", Type = typeof(FrameworkElement))]
    public class ContentSelectionBox : ContentControl, ISelectionBox, ISelectionTransformStyle, ITransformSensitive
    {
        /// <summary>
        /// Gates UpdateCorners and OnSelected until the template parts have been looked up.
        /// </summary>
        private bool _isTemplateApplied;
        private IList<Element> _selectedElements;

        /// <summary>
        /// Root visual of the applied template and the only item LogicalChildren yields; it is
        /// replaced on each template application.
        /// </summary>
        private DependencyObject _logicalChild;

        private FrameworkElement _cornerScalePanel;
        private FrameworkElement _centerScalePanel;

        private FrameworkElement _translateHandle;

        private FrameworkElement _rotationPanel;

        static ContentSelectionBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentSelectionBox),
                new FrameworkPropertyMetadata(typeof(ContentSelectionBox)));
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            _isTemplateApplied = true;
            // Drops the previous root first, so a reapplied template does not leave a stale
            // logical child registered.
            if (_logicalChild != null)
            {
                RemoveLogicalChild(_logicalChild);
            }
            // FindName returns null for a missing part; the cast keeps the null, and
            // SetTemplatePartVisibility then skips that part.
            _cornerScalePanel = (FrameworkElement)Template.FindName("PART_CornerScalePanel", this);
            _centerScalePanel = (FrameworkElement)Template.FindName("PART_CenterScalePanel", this);
            _translateHandle = (FrameworkElement)Template.FindName("PART_TranslateHandle", this);
            _rotationPanel = (FrameworkElement)Template.FindName("PART_RotationPanel", this);
            if (VisualTreeHelper.GetChildrenCount(this) > 0)
            {
                _logicalChild = VisualTreeHelper.GetChild(this, 0);
            }
            if (_logicalChild != null)
            {
                AddLogicalChild(_logicalChild);
            }
            // Reassigning the stored value runs the setter's update path now that the parts exist,
            // so a selection set before the template still updates the handles.
            SelectedElements = _selectedElements;
        }

        public IList<Element> SelectedElements
        {
            get => _selectedElements;
            set
            {
                _selectedElements = value;
                if (!_isTemplateApplied)
                {
                    return;
                }
                UpdateCorners(value);
                OnSelected(value);
            }
        }

        /// <summary>
        /// Example: with CenterScale and FixedRatioFlag set, the center panel is hidden. With
        /// CornerScale alone, only the corner panel shows.
        /// </summary>
        private void UpdateCorners(IEnumerable<Element> elements)
        {
            if (!_isTemplateApplied)
            {
                return;
            }
            var transforms = elements.GetPermittedTransform();
            var hasScale = transforms.HasFlag(PermittedTransforms.CornerScale);
            var hasCornerScale = transforms.HasFlag(PermittedTransforms.CenterScale)
                                 && !transforms.HasFlag(PermittedTransforms.FixedRatioFlag);
            var hasRotate = transforms.HasFlag(PermittedTransforms.Rotate);
            var hasMove = transforms.HasFlag(PermittedTransforms.Translate);
            SetTemplatePartVisibility(_cornerScalePanel, hasScale);
            SetTemplatePartVisibility(_centerScalePanel, hasCornerScale);
            SetTemplatePartVisibility(_translateHandle, hasMove);
            SetTemplatePartVisibility(_rotationPanel, hasRotate);
        }

        private static void SetTemplatePartVisibility([CanBeNull] UIElement part, bool isVisible)
        {
            if (part != null)
            {
                // Hidden rather than Collapsed keeps each handle's layout space, so toggling
                // handles does not reflow the template.
                part.Visibility = isVisible ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs after the handles are updated, each time a selection is applied once the template
        /// is in place.
        /// </summary>
        protected virtual void OnSelected(IList<Element> elements)
        {
        }

        public virtual void TransformStarted(TransformRoutedEventArgs args)
        {
            // Hides the box during a transform. TransformCompleted clears the local value instead
            // of setting 1, so the styled or default opacity comes back.
            Opacity = 0;
        }

        public void TransformDelta(TransformRoutedEventArgs args)
        {
        }

        public virtual void TransformCompleted(TransformRoutedEventArgs args)
        {
            ClearValue(OpacityProperty);
        }

        /// <summary>
        /// Sealed so subclasses cannot change the rule that the template root is the only logical
        /// child.
        /// </summary>
        protected sealed override IEnumerator LogicalChildren
        {
            get
            {
                if (_logicalChild != null)
                {
                    yield return _logicalChild;
                }
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SelectionBoxAutomationPeer(this);
        }
    }
}
