/*
 * Lazily works out which slide and which element a device input hit. The slide comes from the hit
 * source or, failing that, from the enclosing board's current slide. The element is then
 * hit-tested on that slide at the input position. The test uses a tolerance picked per device type
 * from the slide's threshold settings. Nothing is computed until Slide or Element is first read,
 * and each result is cached afterwards.
 */
using System;
using System.Windows;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 一个为 <c>Mode</c> 提供碰撞测试命中的类。
    /// </summary>
    public sealed class ModeHitTestProvider : IModeHitTestProvider
    {
        private readonly Lazy<Slide> _slide;
        private readonly Lazy<Element> _element;

        /// <summary>
        /// 命中的页面。
        /// </summary>
        public Slide Slide => _slide.Value;

        /// <summary>
        /// 命中的对象。
        /// </summary>
        public Element Element => _element.Value;

        /// <summary>
        /// 为 <c>Mode</c> 初始化提供碰撞测试命中的类。
        /// </summary>
        /// <param name="hittedSource">
        /// 命中测试动态查询用是的片段。
        /// <remarks>
        /// 保存在 args.OriginalSource。一般为页面，但可能是任意页面内的片段。
        /// </remarks>
        /// </param>
        /// <param name="position">命中测试的位置。</param>
        /// <param name="type">输入设备类型。</param>
        public ModeHitTestProvider([CanBeNull] DependencyObject hittedSource, Point position, DeviceType type)
        {
            // Passing false turns off the Lazy locking, so both values are meant to be read from a
            // single thread.
            _slide = new Lazy<Slide>(() => hittedSource != null ? FindHittedSlide(hittedSource) : null, false);
            _element = new Lazy<Element>(() =>
            {
                // Reading Element forces Slide first, so a miss on the slide also makes Element
                // null without any hit test.
                var slide = Slide;
                if (slide == null)
                    return null;
                var allowance = GetAllowance(type);
                return ElementHitTester.HitElement(slide, position, allowance, ElementHitTestLevel.Normal, false);
            }, false);
        }

        private Slide FindHittedSlide([NotNull] DependencyObject hittedSource)
        {
            if (hittedSource == null)
                throw new ArgumentNullException(nameof(hittedSource));
            var hittedSlide = Framework.Slide.GetSlide(hittedSource);
            
            // When the source is not tied to a slide, the code falls back to the board above it.
            // In debug builds a missing board throws; otherwise the result is null.
            if (hittedSlide == null)
            {
                var board = hittedSource.VisualAncestor<Board>();
                if (board == null && DebuggingProperties.IsDebug)
                    throw new ArgumentException("无法将命中测试传入的源定位到有效的 Board 中。");
                hittedSlide = board?.CurrentSlide;
            }

            return hittedSlide;
        }

        private double GetAllowance(DeviceType type)
        {
            var tolerance = Slide?.GetSettings<ThresholdBoardSettings>()?.HitTestTolerance;
            // With no settings or tolerance the allowance is 1, and any device type other than
            // Mouse, Touch or Stylus also gets 1. For example, Touch reads tolerance.Touch.
            if (tolerance == null)
                return 1;
            switch (type)
            {
                case DeviceType.Mouse:
                    return tolerance.Mouse;
                case DeviceType.Touch:
                    return tolerance.Touch;
                case DeviceType.Stylus:
                    return tolerance.Stylus;
                default:
                    return 1;
            }
        }
    }
}
