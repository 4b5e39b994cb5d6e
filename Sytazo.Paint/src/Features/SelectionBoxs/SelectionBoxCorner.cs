/*
 * A small round handle drawn at a selection box corner, built as a fixed 15-pixel Border holding
 * an Ellipse. Stroke and Fill are dependency properties whose change callbacks copy the brush onto
 * the ellipse, while StrokeThickness reads and writes the ellipse directly. The render transform
 * is a group that always holds a private ScaleTransform. That scale becomes 1.533 when a stylus
 * device is active at load, or when AutoSizeForTouch changes. Other transforms assigned through
 * RenderTransform are added beside it. The automation peer is named after the behavior attached to
 * the corner.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Automation.Peers;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Brush = System.Windows.Media.Brush;
using Transform = System.Windows.Media.Transform;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 缩放边角上的那个点
    /// </summary>
    public class SelectionBoxCorner : Border
    {

        /// <summary>
        /// Until Stroke is set, the ellipse keeps the accent brush given in InitializeDefaultStyle,
        /// even though this property reads Transparent. The same holds for Fill and the white fill.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register
            (
                nameof(Stroke),
                typeof(Brush),
                typeof(SelectionBoxCorner),
                new PropertyMetadata(Brushes.Transparent,
                    (s, e) =>
                    {
                        (s as SelectionBoxCorner).InternalChild.Stroke = (Brush) e.NewValue;
                    })
            );

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register
        (
            nameof(Fill),
            typeof(Brush),
            typeof(SelectionBoxCorner),
            new PropertyMetadata(Brushes.Transparent,
                (s, e) =>
                {
                    (s as SelectionBoxCorner).InternalChild.Fill = (Brush) e.NewValue;
                })
        );

        public static readonly DependencyProperty AutoSizeForTouchProperty =
            DependencyProperty.Register(nameof(AutoSizeForTouch), typeof(bool), typeof(SelectionBoxCorner),
                new PropertyMetadata(true, AutoSizeForTouchChanged));

        /// <summary>
        /// AutoSizeForTouch属性已更改
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void AutoSizeForTouchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SelectionBoxCorner) d).SizeForTouch();
        }

        /// <summary>
        /// This scale is applied to both axes when a stylus is present, so the 15-pixel handle is
        /// drawn at about 23 pixels.
        /// </summary>
        private const double TouchScale = 1.533;

        public SelectionBoxCorner()
        {
            SnapsToDevicePixels = true;

            // The property already defaults to true, so no change callback runs here. This matters
            // because the callback writes to _scaleTransform, which is only created on the next
            // lines.
            AutoSizeForTouch = true;

            _scaleTransform = new ScaleTransform(1, 1);
            _transformGroup = new TransformGroup {Children = {_scaleTransform}};
            // base is used because this class hides RenderTransform with its own property. The
            // group must be in place before anything assigns through that property.
            base.RenderTransform = _transformGroup;

            InitializeDefaultStyle();

            // Touch sizing is decided when the corner loads, by checking the stylus state at that
            // moment.
            Loaded += SelectionCorner_Loaded;
        }

        public override UIElement Child
        {
            get => base.Child;
            set
            {
                // InternalChild casts Child to Ellipse, so any other type is rejected here,
                // including null.
                if (!(value is Ellipse))
                {
                    throw new ArgumentException("要求设置 Child 必须是 Ellipse");
                }

                base.Child = value;
            }
        }
        /// <summary>
        /// 绘制的子内容
        /// </summary>
        protected Ellipse InternalChild => ((Ellipse) Child);

        /// <summary>
        /// 描边颜色
        /// </summary>
        public Brush Stroke
        {
            get => (Brush) GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }
        /// <summary>
        /// 填充颜色
        /// </summary>
        public Brush Fill
        {
            get => (Brush) GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        public double StrokeThickness
        {
            get => InternalChild.StrokeThickness;
            set => InternalChild.StrokeThickness = value;
        }

        /// <summary>
        /// 初始化默认风格
        /// </summary>
        private void InitializeDefaultStyle()
        {
            // 外形的区域大小
            Height = 15;
            // The negative margin of half the 15-pixel size centres the handle on its anchor
            // point. The 4-pixel padding leaves a 7-pixel ellipse inside the larger transparent
            // area, which still takes hit tests because its background is set.
            Width = 15;

            // 内部的區域是 -7.5，中间的弧度，SizeBox会处理鼠标的命中
            Margin = new Thickness(-7.5);

            // 边框设置 4 作用是弧度
            Padding = new Thickness(4);

            // 背景色样式
            Background = Brushes.Transparent;

            // 缩放的基准点
            RenderTransformOrigin = new Point(0.5, 0.5);

            // 弧度设置
            var ellipse = new Ellipse
            {
                RenderTransformOrigin = new Point(0.5, 0.5),
                StrokeThickness = 1,
                Stroke = BrushStyleCreator.GetOrCreate(BrushStyle.Accent),
                Fill = Brushes.White
            };
            // Assigning the ellipse goes through the overridden Child setter, and from here on
            // InternalChild is valid for the Stroke and Fill callbacks.
            Child = ellipse;

        }

        public new Transform RenderTransform
        {
            get => _transformGroup;
            set
            {
                // The private scale is never replaced. A new transform replaces an existing one of
                // the same type other than that scale; otherwise it is appended. Setting a
                // RotateTransform twice leaves one rotation, while setting another ScaleTransform
                // adds it next to the touch scale.
                var transform = _transformGroup.Children.Where(trans =>
                    trans.GetType() == value.GetType() && !Equals(trans, _scaleTransform)).FirstOrDefault();
                if (transform == null)
                {
                    // Assigning the private scale itself changes nothing, since it is already in
                    // the group.
                    if (!Equals(value, _scaleTransform))
                        _transformGroup.Children.Add(value);
                }
                else
                {
                    _transformGroup.Children.Remove(transform);
                    _transformGroup.Children.Add(value);
                }
            }
        }

        /// <summary>
        /// 为触控设置自动缩放
        /// </summary>
        public bool AutoSizeForTouch
        {
            get { return (bool) GetValue(AutoSizeForTouchProperty); }
            set { SetValue(AutoSizeForTouchProperty, value); }
        }

        /// <summary>
        /// 为触控设置自动缩放
        /// </summary>
        private void SizeForTouch()
        {
            // Stylus.CurrentStylusDevice is checked at the moment of the call, so the scale
            // reflects the device in use at load or when the property changes, not later input.
            if (AutoSizeForTouch && Stylus.CurrentStylusDevice != null)
            {
                SetTouchScale(TouchScale);
            }
            else
            {
                SetTouchScale(1);
            }
        }

        private void SelectionCorner_Loaded(object sender, RoutedEventArgs e)
        {
            SizeForTouch();
        }

        /// <summary>
        /// 设置触控缩放的倍率
        /// </summary>
        /// <param name="scale"></param>
        public void SetTouchScale(double scale)
        {
            _scaleTransform.ScaleX = scale;
            _scaleTransform.ScaleY = scale;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The peer's name comes from the SelectionBoxBehavior attached to this corner.
            return new SelectionBoxCornerAutomationPeer(this, SelectionBoxBehavior.GetBehavior(this).ToString());
        }

        private readonly TransformGroup _transformGroup;
        private readonly ScaleTransform _scaleTransform;
    }
}
