/*
 * Draws chosen rectangular parts of an element's rendered content as separate rectangles on an
 * adorner over a slide. Each rectangle is painted by a VisualBrush that shows one region of the
 * element at its original scale. The constructor builds one rectangle per rect in the partial
 * data, keeps them in two index-aligned collections, then positions them. UpdatePreviewPosition
 * places every rectangle through its render transform, built from the element's bounds, rotation
 * and transform. It runs again when Bounds or Rotation change and when the adorner gains a visual
 * parent, while layout only sizes the rectangles and puts them at the origin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Partial;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>局部元素的装饰器</summary>
public class AnimationPartialOpacityMaskAdorner : Adorner
{
    /// <summary>
    /// Visual children of the adorner, read by the measure, arrange and visual-child overrides
    /// below.
    /// </summary>
    private readonly VisualCollection _visualCollection;
    private readonly Element _adornedElement;
    /// <summary>
    /// Its Rect list decides how many masks exist and which region each one shows.
    /// </summary>
    private readonly ElementPartialData _elementPartialData;
    /// <summary>
    /// Kept in a field so the same delegate instance can be removed and added again in
    /// OnVisualParentChanged.
    /// </summary>
    private readonly PropertyChangedEventHandler _adornedElementPropertyChanged;

    /// <summary>
    /// Holds the same rectangles in the same order as the partial data's Rect list, so index i here
    /// pairs with Rect[i] in UpdatePreviewPosition.
    /// </summary>
    private readonly IList<Rectangle> _allPartOpacityMask = new List<Rectangle>();
    public IList<Rectangle> GetAllPartOpacityMask => _allPartOpacityMask;

    /// <summary>初始化 AnimationPartialOpacityMaskAdorner</summary>
    /// <param name="adornedElement" ><see cref="Adorner.AdornedElement" />。</param>
    /// <param name="slide"          >将要被装饰的视图。</param>
    /// <param name="elementPartial"></param>
    public AnimationPartialOpacityMaskAdorner([NotNull] Element adornedElement, [NotNull] Slide slide,ElementPartialData elementPartial) : base(slide)
    {
        if (slide == null)
        {
            throw new ArgumentNullException(nameof(slide));
        }

        _adornedElement = adornedElement ?? throw new ArgumentNullException(nameof(adornedElement));/* 绘制器所绘制的元素 */
        // elementPartial is read straight away below, so it must not be null.
        _elementPartialData = elementPartial;                                                                   /* 绘制器所绘制的局部元素 */
        // The handler is removed when the adorner leaves its layer and added again when it returns.
        _adornedElementPropertyChanged = (sender, args) =>
                                           {
                                               // 属性名校验
                                               if (args.PropertyName == nameof(Element.Bounds) ||
                                                   args.PropertyName == nameof(Element.Rotation))
                                               {
                                                   UpdatePreviewPosition();
                                               }
                                           };
        _adornedElement.PropertyChanged += _adornedElementPropertyChanged;

        _visualCollection = new VisualCollection(this);

        // Each rect gives one mask, added to both collections in the same order; an empty Rect
        // list leaves the adorner with no children.
        _elementPartialData.Rect.ForEach(rect =>
                                         {
                                             // 已经是以中心点传入 只需大小
                                             var rectangle = CreateRectangle(rect);
                                             _allPartOpacityMask.Add(rectangle);
                                             _visualCollection.Add(rectangle);
                                         });
        // Without this the masks would sit where ArrangeOverride puts them, at the origin, until a
        // Bounds or Rotation change.
        UpdatePreviewPosition();
    }

    /// <summary>
    /// 创建蒙版矩形
    /// </summary>
    private Rectangle CreateRectangle(Rect rect)
    {
        // 使用Rect包含Rect对应的ViewBox，ViewBox绘制的同时会连着变换，可以让ViewBox绘制在绘制的形状的中间
        var rectBox = new Rect(rect.Location, new Size(rect.Width, rect.Height));
        // With Stretch None and an absolute Viewbox equal to rect, the brush shows exactly that
        // region of the element's child visual at 1:1 scale; e.g. rect (10,5,40,20) shows the
        // 40×20 area starting at (10,5).
        var brush = new VisualBrush(_adornedElement.GetChildrenVisual())
                    {
                        Stretch      = Stretch.None,
                        ViewboxUnits = BrushMappingMode.Absolute,
                        Viewbox      = rectBox,
                    };
        // Sized to the rect so the brush region fills it exactly; hit testing is off so input
        // reaches what lies beneath.
        var maskRectangle = new Rectangle
                            {
                                Opacity   = 1,
                                Fill      = brush,
                                Width     = rect.Width,
                                Height    = rect.Height,
                                IsHitTestVisible = false,
                            };
        return maskRectangle;
    }

    /// <summary>
    /// 测量控件所需的大小,返回当前控件的大小
    /// </summary>
    /// <param name="constraint"></param>
    /// <returns></returns>
    protected override Size MeasureOverride(Size constraint)
    {
        // Starts at 0×0, so with no masks the adorner asks for no space.
        Size adornerDesiredSize = default;

        foreach (UIElement element in _visualCollection.OfType<UIElement>())
        {
            // Effectively unbounded; each rectangle has a fixed Width and Height, so its desired
            // size is that size.
            element.Measure(new Size(short.MaxValue, short.MaxValue));

            // Width and height are maxed separately: masks of 100×20 and 40×80 give a desired size
            // of 100×80.
            if (element.DesiredSize.Width > adornerDesiredSize.Width)
            {
                adornerDesiredSize.Width = element.DesiredSize.Width;
            }

            if (element.DesiredSize.Height > adornerDesiredSize.Height)
            {
                adornerDesiredSize.Height = element.DesiredSize.Height;
            }
        }

        return adornerDesiredSize;
    }

    /// <summary>获取控件应该布局的大小和位置。当知道时候调用，则当前控件的大小是知道的</summary>
    /// <param name="finalSize">装饰器最终调整大小。</param>
    /// <returns>The actual size that is used after the element is arranged in layout.</returns>
    protected override Size ArrangeOverride(Size finalSize)
    {
        foreach (UIElement element in _visualCollection.OfType<UIElement>())
        {
            // Every mask is arranged at the origin with its own size; its real place comes only
            // from the RenderTransform set in UpdatePreviewPosition.
            element.Arrange(new Rect(new Point(), element.DesiredSize));
        }

        return finalSize;
    }

    protected override Visual GetVisualChild(int index) => _visualCollection[index];

    /// <summary>
    /// 元素集合的数量
    /// </summary>
    protected override int VisualChildrenCount => _visualCollection.Count;

    protected override void OnVisualParentChanged(DependencyObject oldParent)
    {
        base.OnVisualParentChanged(oldParent);
        // Removing first keeps a single subscription, since the constructor already subscribed;
        // with no parent the adorner stays unsubscribed and stops following the element.
        _adornedElement.PropertyChanged -= _adornedElementPropertyChanged;
        if (VisualParent != null)
        {
            _adornedElement.PropertyChanged += _adornedElementPropertyChanged;
            // Recomputes the transforms on reattachment, as bounds or rotation may have changed
            // while no handler was subscribed.
            UpdatePreviewPosition();
        }
    }

    /// <summary>
    /// 更新预览位置
    /// </summary>
    public void UpdatePreviewPosition()
    {
        var adornerRect = _adornedElement.Bounds;
        // When the element's descendants have empty bounds, the current transforms are left as
        // they are.
        if (GetDescendantBounds(_adornedElement) == Rect.Empty)
        {
            return;
        }
        // One pivot for all masks, taken from the element's whole bounds rather than from each
        // rect.
        var center = Geometry2D.Center(_adornedElement.Bounds);
        // 设置裁剪范围
        for (var i = 0; i < _allPartOpacityMask.Count; i++)
        {
            var ele = _allPartOpacityMask[i];
            // Relies on the index alignment set up in the constructor.
            var rectData = _elementPartialData.Rect[i];
            // 设置变换矩阵
            var translateTransform = new TranslateTransform()
                                     {
                                         X = adornerRect.X + rectData.Location.X,
                                         Y = adornerRect.Y + rectData.Location.Y,
                                     };
            var transformGroup = new TransformGroup();
            // 使用每一块矩形数据的中心点，才能让自己旋转
            // 增加一个旋转
            var rotateTransform = new RotateTransform(_adornedElement.Rotation, center.X, center.Y);
            // Children apply in order: the translate moves the mask to bounds.Location plus the
            // rect's location, e.g. bounds at (50,30) and rect at (10,5) give (60,35); then the
            // rotation about the shared pivot; then the element's own Transform matrix.
            transformGroup.Children.Add(translateTransform);
            transformGroup.Children.Add(rotateTransform);
            transformGroup.Children.Add(new MatrixTransform(_adornedElement.Transform));
            // A new group is assigned on every call, replacing the previous one.
            ele.RenderTransform = transformGroup;
        }
    }

    /// <summary>
    /// 获取元素任意后代的边界
    /// </summary>
    /// <param name="element">元素</param>
    /// <returns>矩形</returns>
    public static Rect GetDescendantBounds(Element element)
    {
        // An element with no visual children falls back to its own Bounds.
        var count = VisualTreeHelper.GetChildrenCount(element);
        if (count == 0)
        {
            return element.Bounds;
        }
        // Starting from Rect.Empty makes the union equal the first non-empty child bounds; if
        // every child is empty the result stays Empty, which makes UpdatePreviewPosition return
        // early.
        var descendantBounds = Rect.Empty;
        for (var i = 0; i < count; i++)
        {
            switch (VisualTreeHelper.GetChild(element, i))
            {
                case Visual childVisual:
                    // Rect is a struct, so Union changes this local in place.
                    descendantBounds.Union(VisualTreeHelper.GetDescendantBounds(childVisual));

                    break;
            }
        }
        return descendantBounds;
    }
}
