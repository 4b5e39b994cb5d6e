/*
 * Selection box control whose template supplies corner-scale, center-scale, translate and rotation
 * handles. SelectedElements stores the selection. Once OnApplyTemplate has run, setting it shows
 * or hides each handle group from the transforms the selection permits, then calls OnSelected. A
 * selection assigned before the template existed is replayed when the template is applied. The
 * template's root visual is kept as the only logical child, and the box is made invisible during a
 * transform and restored afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Input;

namespace Sytazo.Paint
{
    /// <summary>
    ///     显示内容的选择器。
    /// </summary>
    [TemplatePart(Name = "PART_CornerScalePanel", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_CenterScalePanel", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_TranslateHandle", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_RotationPanel", Type = typeof(FrameworkElement))]
    public class ContentSelectionBox : ContentControl, ISelectionBox, ISelectionTransformStyle, ITransformSensitive
    {
        /// <summary>
        /// Set by OnApplyTemplate and never reset. Until then the SelectedElements setter only
        /// stores the list.
        /// </summary>
        private bool _isTemplateApplied;
        private IList<Element> _selectedElements;
        /// <summary>
        /// First visual child produced by the template. It is added to the logical tree so that
        /// LogicalChildren reports it.
        /// </summary>
        private DependencyObject PART_Root;

        private FrameworkElement PART_CornerScalePanel;
        private FrameworkElement PART_CenterScalePanel;
        private FrameworkElement PART_TranslateHandle;
        private FrameworkElement PART_RotationPanel;


        static ContentSelectionBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentSelectionBox),
                                                     new FrameworkPropertyMetadata(typeof(ContentSelectionBox)));
        }

        public override void OnApplyTemplate()
        {
            // 模板被应用后，所有的 选择框操作柄才会出现。
            _isTemplateApplied = true;

            // Detach the root of any previous template before taking the new one, so the old root
            // does not keep this control as its logical parent.
            if (PART_Root != null)
            {
                RemoveLogicalChild(PART_Root);
            }

            // 获取模板组件
            PART_CornerScalePanel = (FrameworkElement) Template.FindName("PART_CornerScalePanel", this);
            // A name missing from the template gives null, which SetTemplatePartVisibility
            // tolerates. A part that is not a FrameworkElement makes the cast throw.
            PART_CenterScalePanel = (FrameworkElement) Template.FindName("PART_CenterScalePanel", this);
            PART_TranslateHandle = (FrameworkElement) Template.FindName("PART_TranslateHandle", this);
            PART_RotationPanel = (FrameworkElement) Template.FindName("PART_RotationPanel", this);

            if (VisualTreeHelper.GetChildrenCount(this) > 0)
            {
                PART_Root = VisualTreeHelper.GetChild(this, 0);
            }

            if (PART_Root != null)
            {
                AddLogicalChild(PART_Root);
            }

            // Run the setter again with the stored list, so a selection assigned before the
            // template existed now updates the handles and calls OnSelected.
            SelectedElements = _selectedElements;
        }

        /// <summary>
        ///     选择的图元
        /// </summary>
        public IList<Element> SelectedElements
        {
            get { return _selectedElements; }
            set
            {
                _selectedElements = value;
                
                // popup版第一次显示时,SelectedElements包含数据项,但是OnApplyTemplate还没有调用。此外，缺档时, SelectedElements一直为null, 要显示选择框的话必然需要选中图形，必然调用这里
                if (_isTemplateApplied)
                {
                    // 设置 每个部件的可见性
                    UpdateCorners(value);

                    OnSelected(value);
                }
            }
        }

        private void UpdateCorners(IEnumerable<Element> elements)
        {
            if (!_isTemplateApplied)
            {
                return;
            }

            var permittedTransform = elements.GetPermittedTransform();

            // Each handle group is shown only when its flag is present in the value
            // GetPermittedTransform computes for the selection.
            var IsScaleOn = permittedTransform.HasFlag(PermittedTransforms.CornerScale);
            // 修正模式下不显示中心伸缩
            var IsCenterScaleOn = (permittedTransform.HasFlag(PermittedTransforms.CenterScale))
                                  && !permittedTransform.HasFlag(PermittedTransforms.FixedRatioFlag);
            var IsRotateOn = permittedTransform.HasFlag(PermittedTransforms.Rotate);
            var IsTranslateOn = permittedTransform.HasFlag(PermittedTransforms.Translate);

            SetTemplatePartVisibility(PART_CornerScalePanel, IsScaleOn);
            SetTemplatePartVisibility(PART_CenterScalePanel, IsCenterScaleOn);
            SetTemplatePartVisibility(PART_TranslateHandle, IsTranslateOn);
            SetTemplatePartVisibility(PART_RotationPanel, IsRotateOn);
        }

        private static void SetTemplatePartVisibility([CanBeNull] UIElement part, bool isVisible)
        {
            if (part != null)
            {
                // Hidden rather than Collapsed keeps the part's layout space, so hiding one handle
                // group does not shift the others.
                part.Visibility = isVisible
                                      ? Visibility.Visible
                                      : Visibility.Hidden;
            }
        }

        protected virtual void OnSelected(IList<Element> elements) { }

        public virtual void TransformStarted(TransformRoutedEventArgs args)
        {
            // Opacity 0 hides the box while it stays in the visual tree.
            Opacity = 0;
        }

        public void TransformDelta(TransformRoutedEventArgs args)
        {

        }

        public virtual void TransformCompleted(TransformRoutedEventArgs args)
        {
            // ClearValue, rather than setting Opacity to 1, lets the style or inherited value
            // decide the opacity again.
            ClearValue(OpacityProperty);
        }

        protected sealed override IEnumerator LogicalChildren
        {
            get
            {
                if (PART_Root != null)
                {
                    yield return PART_Root;
                }
            }
        }
    }
}
