/*
 * Hosts one framework element as the only visual and logical child of an adorner laid over another
 * element. The constructor first detaches the child from a Panel or InkCanvas parent, since a WPF
 * element can have only one parent; any other parent that is not an Adorner makes it throw. The
 * child joins the adorner's visual and logical trees on Loaded and leaves them on Unloaded or
 * through RemoveChild. Measure and arrange pass straight through to the child, so the adorner's
 * size is the child's size.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections;
using System;
using System.Windows.Controls;

namespace Sytazo.EasiNote.FunctionDraw
{
    class CoordinateAdorner : Adorner
    {
        /// <summary>
        /// Bounds is registered to invalidate the arrange pass of this element and of its parent;
        /// its change callback is empty, so any effect of a new value comes only from those layout
        /// flags.
        /// </summary>
        public static readonly DependencyProperty BoundsProperty = DependencyProperty.Register(
            "Bounds", typeof(Rect), typeof(CoordinateAdorner), new FrameworkPropertyMetadata(new Rect(), FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange, BoundsChangedCallback));

        private readonly UIElement _child;

        public CoordinateAdorner(UIElement adornedElement, FrameworkElement child)
            : base(adornedElement)  //传入装饰器所装饰的元素
        {
            _child = child;  //子控件

            DependencyObject parent = child.Parent;
            // A parent that is already an Adorner is left untouched, so a child moved between
            // adorners is not removed here.
            if (parent != null && !(parent is Adorner))
            {
                Panel panelParent = parent as Panel;
                InkCanvas inkCanvasParent = parent as InkCanvas;
                if (panelParent != null)
                {
                    panelParent.Children.Remove(child);
                }
                else if (inkCanvasParent != null)
                {
                    inkCanvasParent.Children.Remove(child);
                }
                else
                {
                    throw new Exception(String.Format("{0} 的父元素必须是一个容器类型。", child));
                }
            }
            // The child is attached only while the adorner is loaded; Unloaded undoes exactly what
            // Loaded did.
            this.Loaded += CoordinateAdorner_Loaded;
            this.Unloaded += CoordinateAdorner_Unloaded;
        }

        /// <summary>
        /// 当卸载示例时执行
        /// </summary>
        private void CoordinateAdorner_Unloaded(object sender, RoutedEventArgs e)
        {
            this.RemoveVisualChild(Child);
            this.RemoveLogicalChild(Child);
        }

        /// <summary>
        /// 当加载后执行
        /// </summary>
        private void CoordinateAdorner_Loaded(object sender, RoutedEventArgs e)
        {
            this.AddVisualChild(Child);
            this.AddLogicalChild(Child);
        }

        public UIElement Child
        {
            get { return _child; }
        }

        public Rect Bounds
        {
            get { return (Rect)GetValue(BoundsProperty); }
            set { SetValue(BoundsProperty, value); }
        }

        public bool Animatable
        {
            get; set;
        }

        /// <summary>
        /// 属性发生改变时执行的方法
        /// </summary>
        /// <param name="dp"></param>
        /// <param name="e"></param>
        private static void BoundsChangedCallback(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 调用如下方法来度量这个装饰元素的DesiredSize属性, 通知Layout容器为这个元素所需的屏幕空间的大小
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The constraint is passed on unchanged, and the adorner asks for exactly the child's
            // desired size.
            _child.Measure(constraint);   // 测量所需的空间到子元素
            return _child.DesiredSize;
        }

        /// <summary>
        /// 调用重写属性方法来调整装饰元素的布局尺寸时
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The child is placed at the origin and stretched over the whole final size; the
            // adorner then reports the size the child actually rendered at.
            _child.Arrange(new Rect(finalSize)); // 装饰器在布局的时候会调用这个方法来排列子元素
            return _child.RenderSize;   // 装饰器准备布局自己的渲染区域
        }

        /// <summary>
        /// 获取组件的树节点
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override Visual GetVisualChild(int index)
        {
            //返回访问的子元素
            return Child;
        }

        /// <summary>
        /// 父级元素控制访问子级元素的属性
        /// </summary>
        protected override int VisualChildrenCount
        {
            // The count is fixed at 1, matching GetVisualChild, which returns Child whatever index
            // is asked for.
            get { return 1; }
        }

        /// <summary>
        /// 获取组件的列表
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                return new[] { Child }.GetEnumerator();
            }
        }

        /// <summary>
        /// Performs the same detach as the Unloaded handler, for callers that must drop the child
        /// without waiting for unload.
        /// </summary>
        public void RemoveChild()
        {
            this.RemoveVisualChild(Child);
            this.RemoveLogicalChild(Child);
        }
    }
}
