/*
 * Shows an eraser visual on the slide's utility layer, centered on the pointer. The first
 * MoveEraserVisual call creates the visual from EraserSettings, fades it in over 200 ms and adds
 * it to the slide. Later calls resize it if EraserSize has changed and move it through its
 * TranslateTransform. RemoveEraser takes the visual off the slide and clears the field, so the
 * next move creates a new one.
 */
using Sytazo.Paint.Settings;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace Sytazo.Paint
{
    public class EraserAdornerRender
    {
        /// <summary>
        /// 擦除器可视化元素
        /// </summary>
        private FrameworkElement _eraserVisual;

        /// <summary>
        /// 当前幻灯片
        /// </summary>
        public Slide CurrentSlide { get; private set; }

        /// <summary>
        /// 橡皮尺寸
        /// </summary>
        private Size _eraserSize;
        /// <summary>
        /// Setting this does not touch an existing visual; the new size is applied on the next
        /// MoveEraserVisual.
        /// </summary>
        public Size EraserSize
        {
            get { return _eraserSize; }
            set { _eraserSize = value; }
        }

        /// <summary>
        /// 橡皮配置类
        /// </summary>
        private readonly EraserSettings _eraserSettings;

        public EraserAdornerRender(Slide slide)
        {
            CurrentSlide = slide;
            _eraserSettings = new EraserSettings();
            // The starting size comes from the settings; later changes go through EraserSize.
            _eraserSize = _eraserSettings.GetEraserSize();
        }

        /// <summary>
        /// 移除橡皮可视化元素
        /// </summary>
        public void RemoveEraser()
        {
            if (_eraserVisual != null)
            {
                CurrentSlide.RemoveUtilities(_eraserVisual);
                _eraserVisual = null;
            }
        }

        /// <summary>
        /// 移动橡皮可视化元素
        /// </summary>
        /// <param name="point"></param>
        internal void MoveEraserVisual(Point point)
        {
            //如果橡皮可视化元素不存在的话
            if (_eraserVisual == null)
            {
                //创建橡皮可视化元素
                _eraserVisual = _eraserSettings.CreateEraserVisual(_eraserSize);
                //初始为0，做渐显动画
                _eraserVisual.Opacity = 0;
                _eraserVisual.Width = EraserSize.Width;
                _eraserVisual.Height = EraserSize.Height;
                //创建透明度变为1的动画，时长200毫秒
                _eraserVisual.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(200))));

                CurrentSlide.AddUtilities(_eraserVisual);
            }

            //如果橡皮可视化元素的尺寸改变则更新其尺寸
            if (!_eraserVisual.Width.Equals(EraserSize.Width) || !_eraserVisual.Height.Equals(EraserSize.Height))
            {
                _eraserVisual.Width = EraserSize.Width;
                _eraserVisual.Height = EraserSize.Height;
            }

            //橡皮可视化元素的变换偏移
            var eraserOffset = (TranslateTransform)_eraserVisual.RenderTransform;
            //橡皮实际元素的宽度
            var eraserWidth = Math.Abs(_eraserVisual.ActualWidth) < 0.0001 ? _eraserVisual.Width : _eraserVisual.ActualWidth;
            //橡皮实际元素的高度
            var eraserHeight = Math.Abs(_eraserVisual.ActualHeight) < 0.0001 ? _eraserVisual.Height : _eraserVisual.ActualHeight;
            //设置但橡皮可视化元素的左上角偏移
            eraserOffset.X = point.X - eraserWidth / 2;
            // Centers the visual on the point. For example, point (100,50) with a size of 20x30
            // gives an offset of (90,35).
            eraserOffset.Y = point.Y - eraserHeight / 2;
        }
    }
}
