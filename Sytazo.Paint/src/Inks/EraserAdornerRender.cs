/*
 * Shows an eraser visual on the slide's utility layer and keeps it following a pointer. The first
 * MoveEraserVisual creates the visual at EraserSize, fades it in and adds it to the slide. Later
 * calls resize it if EraserSize has changed, then center it on the point. RemoveEraser takes the
 * visual off the slide, so the next move builds a fresh one.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
namespace Sytazo.Paint.Inks
{
    [Obsolete("解决依赖之后删除这个类")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class EraserAdornerRender
    {
        private FrameworkElement m_eraser;
        private readonly EraserSettings m_eraserSettings;

        public EraserAdornerRender(Slide slide)
        {
            CurrentSlide = slide;
            m_eraserSettings = new EraserSettings();
            EraserSize = m_eraserSettings.GetEraserSize();
        }
        public Slide CurrentSlide { get; private set; }
        public Size EraserSize { get; set; }
        public void RemoveEraser()
        {
            if (m_eraser != null)
            {
                CurrentSlide.RemoveUtilities(m_eraser);
                m_eraser = null;
            }
        }
        internal void MoveEraserVisual(Point point)
        {
            if (m_eraser == null)
            {
                m_eraser = m_eraserSettings.CreateEraserVisual(EraserSize);
                m_eraser.Opacity = 0;
                m_eraser.Width = EraserSize.Width;
                m_eraser.Height = EraserSize.Height;
                m_eraser.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(200))));
                CurrentSlide.AddUtilities(m_eraser);
            }

            if (!Equals(m_eraser.Width, EraserSize.Width) ||
                !Equals(m_eraser.Height, EraserSize.Height))
            {
                m_eraser.Width = EraserSize.Width;
                m_eraser.Height = EraserSize.Height;
            }

            // The cast expects the visual from CreateEraserVisual to carry a TranslateTransform.
            // Any other RenderTransform throws, and a null one makes the next lines throw.
            var transform = (TranslateTransform)m_eraser.RenderTransform;
            // Before the first layout ActualWidth is 0, so the assigned Width is used instead. For
            // example, Width 40 at point (100,100) puts the left edge at 80.
            double left = Math.Abs(m_eraser.ActualWidth) < 0.0001 ? m_eraser.Width : m_eraser.ActualWidth;
            double top = Math.Abs(m_eraser.ActualHeight) < 0.0001 ? m_eraser.Height : m_eraser.ActualHeight;
            transform.X = point.X - left / 2;
            transform.Y = point.Y - top / 2;
        }
    }
}
