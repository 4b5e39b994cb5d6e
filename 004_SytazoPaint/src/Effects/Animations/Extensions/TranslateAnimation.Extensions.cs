/*
 * Slides an element into or out of its ElementCanvas by animating a translation offset relative to
 * the element's resting position. The in variant starts at an offset that puts the element fully
 * outside the canvas, beyond the edge that Orientation leaves from, plus MarginTolerance, and ends
 * at (0,0). The out variant starts at (0,0) and ends outside the edge that Orientation heads
 * toward. Offsets are computed from the canvas's actual size and the element's transformed bounds
 * each time the storyboard is built. Orientation is written to and read from the save info, so a
 * restored animation keeps its direction.
 */
using System;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Mathematics;
using Sytazo.Paint.Actions;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Effects.Animations.Extensions
{
    /// <summary>
    /// TranslateAnimation抽象类
    /// </summary>
    public abstract class TranslateAnimation : LineAnimation
    {
        /// <summary>
        /// 边距
        /// </summary>
        public Thickness MarginTolerance
        {
            // Extra gap between the canvas edge and the element's nearest edge at the off-canvas
            // end; Initialize sets 25 on every side.
            get;
            set;
        }

        /// <summary>
        /// 应用动画的元素
        /// </summary>
        public Element OwnerElement
        {
            get
            {
                // Returns null when Owner is not an Element.
                return this.Owner as Element;
            }
            private set
            {
                this.Owner = value;
            }
        }

        /// <summary>
        /// 方向
        /// </summary>
        public AnimationOrientation Orientation
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected TranslateAnimation()
        {
            this.Initialize();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner">应用动画的元素</param>
        protected TranslateAnimation(Element owner) : base(owner)
        {
            // Assigns Owner again through the private setter after the base constructor has
            // received the same owner.
            this.OwnerElement = owner;
            this.Initialize();
        }

        /// <summary>
        /// 获得动画参数
        /// </summary>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var info = base.GetSaveInfoData();
            info.Orientation = this.Orientation;
            return info;
        }

        /// <summary>
        /// 设置动画参数
        /// </summary>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            // Orientation is replaced only when the saved info carries one; otherwise the current
            // value, RightToLeft after construction, stays.
            if (saveInfo.Orientation.HasValue)
                this.Orientation = saveInfo.Orientation.Value;
            base.SetSaveInfoData(saveInfo);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            this.AccelerationRatio = 0d;
            this.DecelerationRatio = 1d;   // deceleration at the end

            // Each orientation case reads only the margin sides it needs.
            this.MarginTolerance = new Thickness(25d);
            this.Orientation = AnimationOrientation.RightToLeft;
        }
    }

    /// <summary>
    /// Translate动画实现类
    /// </summary>
    public class TranslateInAnimation : TranslateAnimation
    {
        internal TranslateInAnimation()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner">应用动画元素</param>
        public TranslateInAnimation(Element owner) 
            : base(owner)
        {
        }

        /// <summary>
        /// Initializes the animation's storyboard and target.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            // Without an ElementCanvas parent, StartPoint is left unchanged and only EndPoint is
            // reset to (0,0).
            var ec = this.OwnerElement.Parent as ElementCanvas;
            if (ec != null)
            {
                var rect = this.OwnerElement.TransformedBounds();

                switch (this.Orientation)
                {
                    case AnimationOrientation.LeftToRight:
                        // Example: canvas 800 wide, element left 100 and width 200, margin 25
                        // gives X = -100 - 200 - 25 = -325, which moves the right edge from 300 to
                        // -25, 25 units left of the canvas.
                        this.StartPoint = new Point(-rect.Left - rect.Width - this.MarginTolerance.Left, 0);
                        break;
                    case AnimationOrientation.RightToLeft:
                        // With the same numbers X = 800 - 100 + 25 = 725, which moves the left
                        // edge from 100 to 825, 25 units past the canvas's right edge.
                        this.StartPoint = new Point(ec.ActualWidth - rect.Left + this.MarginTolerance.Right, 0);
                        break;
                    case AnimationOrientation.TopToBottom:
                        // Vertical cases mirror the horizontal ones, using Top, Height and
                        // ActualHeight in place of Left, Width and ActualWidth.
                        this.StartPoint = new Point(0, -rect.Top - rect.Height - this.MarginTolerance.Top);
                        break;
                    case AnimationOrientation.BottomToTop:
                        this.StartPoint = new Point(0, ec.ActualHeight - rect.Top + this.MarginTolerance.Bottom);
                        break;
                    case AnimationOrientation.LeftTopToRightBottom:
                        // Diagonal cases combine one horizontal and one vertical offset, so the
                        // element starts off a corner of the canvas.
                        this.StartPoint = new Point(
                            -rect.Left - rect.Width - this.MarginTolerance.Left,
                            -rect.Top - rect.Height - this.MarginTolerance.Top);
                        break;
                    case AnimationOrientation.RightTopToLeftBottom:
                        this.StartPoint = new Point(
                            ec.ActualWidth - rect.Left + this.MarginTolerance.Right,
                            -rect.Top - rect.Height - this.MarginTolerance.Top);
                        break;
                    case AnimationOrientation.RightBottomToLeftTop:
                        this.StartPoint = new Point(
                            ec.ActualWidth - rect.Left + this.MarginTolerance.Right,
                            ec.ActualHeight - rect.Top + this.MarginTolerance.Bottom);
                        break;
                    case AnimationOrientation.LeftBottomToRightTop:
                        this.StartPoint = new Point(
                            -rect.Left - rect.Width - this.MarginTolerance.Left,
                            ec.ActualHeight - rect.Top + this.MarginTolerance.Bottom);
                        break;
                    default:
                        // Any Orientation outside the eight listed values throws.
                        throw new InvalidOperationException();
                }
            }

            // The in animation always ends at the element's own position.
            this.EndPoint = new Point(0, 0);

            base.InitializeStoryboard();
        }
    }

    /// <summary>
    /// Translate动画实现类
    /// </summary>
    public class TranslateOutAnimation : TranslateAnimation
    {
        internal TranslateOutAnimation()
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="owner">应用动画元素</param>
        public TranslateOutAnimation(Element owner) 
            : base(owner)
        {
        }

        /// <summary>
        /// Initializes the animation's storyboard and target.
        /// </summary>
        protected override void InitializeStoryboard()
        {
            var ec = this.OwnerElement.Parent as ElementCanvas;
            if (ec != null)
            {
                var rect = this.OwnerElement.TransformedBounds();

                switch (this.Orientation)
                {
                    case AnimationOrientation.LeftToRight:
                        // Out cases reverse the in formulas: LeftToRight here ends past the right
                        // edge, using the expression that RightToLeft uses as its start in
                        // TranslateInAnimation.
                        this.EndPoint = new Point(ec.ActualWidth - rect.Left + this.MarginTolerance.Right, 0);
                        break;
                    case AnimationOrientation.RightToLeft:
                        this.EndPoint = new Point(-rect.Left - rect.Width - this.MarginTolerance.Left, 0);
                        break;
                    case AnimationOrientation.TopToBottom:
                        this.EndPoint = new Point(0, ec.ActualHeight - rect.Top + this.MarginTolerance.Bottom);
                        break;
                    case AnimationOrientation.BottomToTop:
                        this.EndPoint = new Point(0, -rect.Top - rect.Height - this.MarginTolerance.Top);
                        break;
                    case AnimationOrientation.LeftTopToRightBottom:
                        // Exits past the bottom-right corner, combining the LeftToRight and
                        // TopToBottom offsets above.
                        this.EndPoint = new Point(
                            ec.ActualWidth - rect.Left + this.MarginTolerance.Right, 
                            ec.ActualHeight - rect.Top + this.MarginTolerance.Bottom);
                        break;
                    case AnimationOrientation.RightTopToLeftBottom:
                        this.EndPoint = new Point(
                            -rect.Left - rect.Width - this.MarginTolerance.Left,
                            ec.ActualHeight - rect.Top + this.MarginTolerance.Bottom);
                        break;
                    case AnimationOrientation.RightBottomToLeftTop:
                        this.EndPoint = new Point(
                            -rect.Left - rect.Width - this.MarginTolerance.Left,
                            -rect.Top - rect.Height - this.MarginTolerance.Top);
                        break;
                    case AnimationOrientation.LeftBottomToRightTop:
                        this.EndPoint = new Point(
                            ec.ActualWidth - rect.Left + this.MarginTolerance.Right,  
                            -rect.Top - rect.Height - this.MarginTolerance.Top);
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }

            // The out animation always starts at the element's own position, whether or not a
            // canvas parent was found.
            this.StartPoint = new Point(0, 0);

            base.InitializeStoryboard();
        }
    }
}
