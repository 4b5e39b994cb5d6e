/*
 * Keeps a list of Element children inside a swappable layout panel and saves or restores them. The
 * container's only visual child is the outer panel built from LayoutType. The children live in
 * LayoutPanel, which for Default is the UIContainerCoreCanvas inside an ElementViewbox.
 * myChildElements mirrors that panel's children and is what re-parenting, enumeration, lookup and
 * saving read from. The core canvas sizes itself to the union of its visible children's bounds and
 * places them by Canvas attached properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Contracts;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Paint.UI
{
    /// <summary>
    /// 表示包含附加外观的 <see cref="Element"/>。
    /// </summary>
    public class UIContainer : Element, ISavable<UIContainerSaveInfo>, ISavable, IPermittedTransform, IEnumerable, IInteractionScope
    {
        /// <summary>
        /// 唯一标识符。
        /// </summary>
        private string localId;

        /// <summary>
        /// 变换权限。
        /// </summary>
        private PermittedTransforms? permittedTransforms;

        /// <summary>
        /// 获取所有子元素。
        /// </summary>
        private readonly List<Element> myChildElements = new List<Element>();

        /// <summary>
        /// 包含子元素布局方式的面板。
        /// </summary>
        private FrameworkElement layoutPanel = Sytazo.Paint.UI.LayoutTypeExtensions.ToPanel(LayoutType.Default);

        public UIContainer()
        {
            // The field initializer has already built the Default viewbox, and here it becomes
            // this element's single child. Child elements are never added here, only to
            // LayoutPanel.
            this.Children.Add(this.layoutPanel);
        }

        /// <summary>
        /// 唯一标识符。
        /// </summary>
        public string LocalId
        {
            get => this.localId;

            set => this.localId = value;
        }

        /// <summary>
        /// 实际承载子元素的面板。
        /// </summary>
        private Panel LayoutPanel
        {
            get
            {
                // For Default, the panel that takes children is the viewbox's Child. Grid and
                // StackPanel are themselves Panels.
                if (this.layoutPanel is ElementViewbox viewbox)
                {
                    return (Panel)viewbox.Child;
                }

                return (Panel)this.layoutPanel;
            }
        }

        /// <summary>
        /// 子元素的布局模式。
        /// </summary>
        public LayoutType LayoutType
        {
            get => this.layoutPanel.ToLayoutType();

            set
            {
                // Setting the same layout again does nothing, so the existing panel and its
                // children stay as they are.
                if (this.layoutPanel.ToLayoutType() == value)
                {
                    return;
                }

                // WPF lets an element have only one parent, so the old panel must let go of every
                // child before the new panel can take it.
                this.LayoutPanel.Children.Clear();

                var newLayoutPanel = value.ToPanel();
                this.layoutPanel = newLayoutPanel;

                var newLayoutContainer = this.LayoutPanel;
                // Children are re-added in myChildElements order, so their order in the new panel
                // matches Elements.
                foreach (var childElement in this.myChildElements)
                {
                    newLayoutContainer.Children.Add(childElement);
                }

                // The old outer panel is swapped for the new one, leaving the new panel as the
                // single visual child.
                this.Children.Clear();
                this.Children.Add(this.layoutPanel);

                this.InvalidateMeasure();
            }
        }
        
        public bool IsHidden
        {
            get => this.Visibility != Visibility.Visible;

            // Setting true uses Hidden, so the container still takes layout space. The getter also
            // treats Collapsed as hidden.
            set => this.Visibility = value ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// An explicitly restored value wins over these defaults. Otherwise only Default layout
        /// adds Rotate, and any unlisted layout gets just Translate and FullScale.
        /// </summary>
        public PermittedTransforms PermittedTransform => this.permittedTransforms ?? (this.LayoutType switch
        {
            LayoutType.Default => PermittedTransforms.Translate | PermittedTransforms.FullScale | PermittedTransforms.RenderTransform | PermittedTransforms.Rotate,
            LayoutType.Grid => PermittedTransforms.Translate | PermittedTransforms.FullScale | PermittedTransforms.RenderTransform,
            LayoutType.StackPanel => PermittedTransforms.Translate | PermittedTransforms.FullScale | PermittedTransforms.RenderTransform,
            _ => PermittedTransforms.Translate | PermittedTransforms.FullScale
        });

        /// <summary>
        /// 子元素集。
        /// </summary>
        public IReadOnlyList<Element> Elements => this.myChildElements;

        /// <summary>
        /// 向容器中添加一个元素。
        /// </summary>
        public void Add(Element child)
        {
            if (child is null)
            {
                throw new ArgumentNullException(nameof(child));
            }

            // Adjusts the child's text editors before it is shown, as SetSaveInfo also does for
            // restored elements.
            this.RemoveTextEditableFeature(child);

            // The list and the panel are updated together, which keeps their order in step.
            this.myChildElements.Add(child);
            this.LayoutPanel.Children.Add(child);
        }

        /// <summary>
        /// 清空内容。
        /// </summary>
        private void ClearElements()
        {
            var layoutPanel = this.LayoutPanel;

            this.myChildElements.Clear();
            layoutPanel.Children.Clear();
        }

        /// <summary>
        /// 获取该元素的代理元素。
        /// </summary>
        public T Proxy<T>() where T : Element => this.myChildElements.OfType<T>().FirstOrDefault();

        /// <summary>
        /// 获取保存数据。
        /// </summary>
        public UIContainerSaveInfo GetSaveInfo() => new UIContainerSaveInfo
        {
            LayoutType = this.layoutPanel.ToLayoutType(),
            IsHidden = this.IsHidden,
            Elements = this.myChildElements.Select(x=>x.GetElementSaveInfo()).ToList(),
            LocalId = this.LocalId,
            PermittedTransform = this.permittedTransforms
        };

        /// <summary>
        /// 设置保存数据。
        /// </summary>
        public void SetSaveInfo(UIContainerSaveInfo saveInfo)
        {
            // Layout is applied first, so existing children move to the new panel and restored
            // ones are added to it.
            this.LayoutType = saveInfo.LayoutType;
            this.IsHidden = saveInfo.IsHidden;
            this.LocalId = saveInfo.LocalId;
            this.permittedTransforms = saveInfo.PermittedTransform;

            // When Elements is null, the children are cleared before throwing. Layout, visibility,
            // id and transform rights have already been applied by then.
            if (saveInfo.Elements is null)
            {
                this.ClearElements();
                throw new MemberNullException("UIContainer 必须拥有非空的子元素集合。", nameof(saveInfo.Elements));
            }

            foreach (var savedElement in saveInfo.Elements)
            {
                // Restores by merging on Id. A matching child is updated in place and an unknown
                // Id is created and appended. Children missing from the save data are kept. For
                // saved ids [a, a] with no existing child, the first creates an element and the
                // second updates that same element.
                var existedElement = this.myChildElements.Find(x => x.Id == savedElement.Id);
                if (!(existedElement is null))
                {
                    existedElement.SetElementSaveInfo(savedElement);
                }
                else
                {
                    var newElement = savedElement.ToElement();
                    this.RemoveTextEditableFeature(newElement);
                    this.Add(newElement);
                }
            }
        }

        private void RemoveTextEditableFeature(Element element)
        {
            if (element is IPaintTextEditors paintTextEditors)
            {
                // Calls Exclusive(EditText) on the current feature of each text editor the element
                // reports.
                foreach (var paintTextEditor in paintTextEditors.GetContainsTextEditors())
                {
                    paintTextEditor.CurrentFeature.Exclusive(Sytazo.Windows.TextEditorPlus.Document.Features.EditText);
                }
            }
        }

        /// <summary>
        /// 重新调整容器的大小，使它包含当前所有子元素的最小区域。
        /// </summary>
        public void ResizeToFitChildrenBounds()
        {
            // Only the Default viewbox layout resizes. For Grid or StackPanel this does nothing.
            if (this.layoutPanel is ElementViewbox viewbox)
            {
                viewbox.ReevaluateSize(() =>
                {
                    // In WPF, NaN for Width and Height means automatic sizing, so the container
                    // can take its size from the content again.
                    this.Width = double.NaN;
                    this.Height = double.NaN;
                });
            }
        }

        /// <summary>
        /// Implementing IEnumerable together with the public Add lets C# collection initializer
        /// syntax fill a container.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => this.myChildElements.GetEnumerator();
    }

    internal class UIContainerCoreCanvas : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            // Each child is measured with no size limit, so it reports its natural size, as
            // children of a Canvas do.
            var infiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (var element in this.InternalChildren.OfType<Element>())
            {
                element.Measure(infiniteSize);
            }

            // A bounds size exactly equal to this small placeholder is ignored, and the same size
            // is returned when nothing else remains.
            var emptyBounds = new Size(0.0625, 0.0625);
            var union = Rect.Empty;

            foreach (var element in this.InternalChildren.OfType<Element>()
                .Where(x => x.Visibility == Visibility.Visible))
            {
                // Only visible children count toward the container's size. Hidden or collapsed
                // ones are skipped.
                var bounds = element.Outline.GetExternalBounds(true);
                if (bounds.Size != emptyBounds)
                {
                    union.Union(bounds);
                }
            }

            // Only the union's size is returned, not its position. For example, bounds at (10,10)
            // sized 20×20 and at (40,40) sized 10×10 give a union from (10,10) to (50,50), so the
            // result is 40×40.
            return union.IsEmpty ? emptyBounds : union.Size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            foreach (var element in this.InternalChildren.OfType<UIElement>())
            {
                double x = 0, y = 0;
                // Left takes priority over Right and Top over Bottom. A child with neither set is
                // placed at 0 on that axis.
                var left = Canvas.GetLeft(element);
                if (!double.IsNaN(left))
                {
                    x = left;
                }
                else
                {
                    var right = Canvas.GetRight(element);
                    if (!double.IsNaN(right))
                    {
                        // Right is measured from the arranged width. With a width of 200, a
                        // desired width of 50 and Right set to 10, x is 140.
                        x = arrangeSize.Width - element.DesiredSize.Width - right;
                    }
                }

                var top = Canvas.GetTop(element);
                if (!double.IsNaN(top))
                {
                    y = top;
                }
                else
                {
                    var bottom = Canvas.GetBottom(element);
                    if (!double.IsNaN(bottom))
                    {
                        y = arrangeSize.Height - element.DesiredSize.Height - bottom;
                    }
                }

                // Each child is given exactly its desired size at the computed position and is not
                // stretched.
                element.Arrange(new Rect(new Point(x, y), element.DesiredSize));
            }

            // The panel takes the whole space it was offered, whatever the children cover.
            return arrangeSize;
        }
    }
}
