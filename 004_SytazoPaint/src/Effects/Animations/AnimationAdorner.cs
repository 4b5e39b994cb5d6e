using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// Накладка анимаций.
    /// </summary>
    public class AnimationAdorner : Adorner
    {
        #region Constructors

        /// <summary>
        /// Инициализация экземпляра класса <see cref="AnimationAdorner"/>.
        /// </summary>
        public AnimationAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            Width = adornedElement.ActualWidth;
            Height = adornedElement.ActualHeight;
        }

        #endregion

        #region Events
        /// <summary>
        /// Происходит при рендеринге накладки.
        /// </summary>
        public event Action<DrawingContext> OnRendering;
        #endregion

        #region Protected Methods
        /// <summary>
        /// Called when adorner should render itself.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (OnRendering != null) OnRendering(drawingContext);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Строит экземпляр накладки анимаций.
        /// </summary>
        /// <param name="adornedElement">Элемент которому принадлежит накладка</param>
        /// <returns>Роллер анимаций</returns>
        public static AnimationAdorner Create(FrameworkElement adornedElement)
        {
            if (CreateOverride == null) return new AnimationAdorner(adornedElement);
            return CreateOverride(adornedElement);
        }

        /// <summary>
        /// Переопределение создания роллера анимаций.
        /// </summary>
        public static Func<FrameworkElement, AnimationAdorner> CreateOverride { get; set; }

        /// <summary>
        /// Возвращает желаемый размер прикрепленного элемента.
        /// </summary>
        /// <returns>Желаемый размер</returns>
        public Size GetElementDesiredSize() { return new Size(Width, Height); }

        #endregion
    }
}
