/*
 * Shows a TransformFrame around selected elements inside an adorner on the board's event source,
 * and turns pointer gestures into moves of that frame. Select builds the frame from the elements'
 * bounds on the current slide and hands frame, elements and slide to a BoundsWatcher that keeps
 * the bounds current. It then places the frame in a ContentAdorner. SelectDown, SelectMove and
 * SelectUp map pointer positions into the frame's translate handle and drive the frame's transform
 * start, delta and completion. Unselect stops watching, closes the frame and removes the adorner
 * and layer that Select stored, so it needs a Select before it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Sytazo.Paint;
using Sytazo.Paint.BoardModes;
using Sytazo.Paint.Pages;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.EventArgs;
using Point = System.Windows.Point;
using TransformFrame = Sytazo.Windows.Controls.TransformFrame;

namespace Sytazo.Paint.Selectors
{
    /// <summary>
    /// Element的选择器，用于表示选择框
    /// </summary>
    public class ElementSelector
    {
        /// <summary>
        /// BoundsWatcher
        /// </summary>
        private readonly BoundsWatcher _boundsWatcher = new BoundsWatcher();
        /// <summary>
        /// 记录选择点落下的坐标点
        /// </summary>
        private Point _pointSelectDown;
        /// <summary>
        /// 记录用于承载选择器的Adorner
        /// </summary>
        private ContentAdorner _adorner;
        /// <summary>
        /// 记录Adorner的容器
        /// </summary>
        private AdornerLayer _adornerLayer;

        /// <summary>
        /// Element的Selector单例
        /// </summary>
        public static ElementSelector Instance { get; set; }

        /// <summary>
        /// 构造器
        /// </summary>
        public ElementSelector()
        {
        }

        /// <summary>
        /// 根据Elements和参照通过ParentBoard创建Selector 
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="board"></param>
        public virtual void Select(IEnumerable<IElement> elements, Board board)
        {
            this._adornerLayer = AdornerLayer.GetAdornerLayer(board.EventSource);
            this._adorner = new ContentAdorner(board.EventSource);
            // The adorner is added before the empty check, so an empty selection still leaves an
            // empty adorner in the layer until Unselect.
            this._adornerLayer.Add(this._adorner);

            // Enumerates the input once, reusing it directly when it is already an array.
            IElement[] enumeratedElements = elements as IElement[] ?? elements.ToArray();
            if (!enumeratedElements.Any())
            {
                return;
            }

            // ToArray gives the watcher its own array, so later changes to the caller's array do
            // not affect which elements are watched or unsubscribed.
            IElement[] selectedElements = enumeratedElements.ToArray();
            TransformFrame frame = this.CreateTransformFrame(selectedElements, board.CurrentSlide);
            this._boundsWatcher.Frame = frame;
            this._boundsWatcher.Elements = selectedElements;
            this._boundsWatcher.Slide = board.CurrentSlide;
            // StopWatching in Unselect must see this same array to remove these handlers.
            this._boundsWatcher.StartWatching();
            this._adorner.Content = frame;
        }

        /// <summary>
        /// 绑定移动控制点和选择器控制点的事件
        /// </summary>
        /// <param name="position"></param>
        public virtual void SelectDown(Point position)
        {
            if (null != this._boundsWatcher.Frame)
            {
                // Forces layout so the frame's template is applied and the handle part can be
                // found at its current position.
                this._boundsWatcher.Frame.UpdateLayout();
                UIElement ele = this._boundsWatcher.Frame.Template.FindName("PART_TranslateHandle", this._boundsWatcher.Frame) as UIElement;
                Point p = this._boundsWatcher.Slide.TranslatePoint(position, ele);

                // Stored in handle coordinates; SelectMove maps later positions the same way and
                // subtracts this point.
                this._pointSelectDown = p;
                this._boundsWatcher.Frame.OnTransformStarted();
            }
        }

        /// <summary>
        /// 选择控制点移动时，修改选择器位置信息
        /// </summary>
        /// <param name="position"></param>
        public virtual void SelectMove(Point position)
        {
            // Unlike SelectDown and SelectUp, moves are ignored while the frame is not visible.
            if (null != this._boundsWatcher.Frame && this._boundsWatcher.Frame.IsVisible)
            {
                UIElement ele = this._boundsWatcher.Frame.Template.FindName("PART_TranslateHandle", this._boundsWatcher.Frame) as UIElement;
                Point p = this._boundsWatcher.Slide.TranslatePoint(position, ele);
                // The offset is measured from the SelectDown point, not from the previous move.
                // For example, down mapping to (10,10) and move mapping to (25,4) gives a delta of
                // (15,−6).
                double deltaX = p.X - this._pointSelectDown.X;
                double deltaY = p.Y - this._pointSelectDown.Y;

                this._boundsWatcher.Frame.OnTransformDelta(deltaX, deltaY);
            }
        }

        /// <summary>
        /// 修改选择器位置
        /// </summary>
        /// <param name="position"></param>
        public virtual void SelectUp(Point position)
        {
            if (null != this._boundsWatcher.Frame)
            {
                // Ends the transform begun by OnTransformStarted in SelectDown.
                this._boundsWatcher.Frame.OnTransformCompleted();
            }
        }

        /// <summary>
        /// 关闭右键Selector
        /// </summary>
        public virtual void Unselect()
        {
            // If there is no current selection, Elements is null, so watching is stopped only when
            // elements are being watched.
            if (this._boundsWatcher.Elements != null)
            {
                this._boundsWatcher.StopWatching();
            }
            if (this._boundsWatcher.Frame != null)
            {
                // Closed before the references are cleared, while the frame is still reachable.
                this._boundsWatcher.Frame.OnClosed();
            }
            // With Frame null, later SelectDown, SelectMove and SelectUp calls do nothing until
            // the next Select.
            this._boundsWatcher.Frame = null;
            this._boundsWatcher.Elements = null;
            this._boundsWatcher.Slide = null;

            // Content is detached from the adorner before the adorner leaves the layer.
            this._adorner.Content = null;
            this._adornerLayer.Remove(this._adorner);
            this._adorner = null;
            this._adornerLayer = null;
        }

        /// <summary>
        /// Overridable so subclasses can supply another frame. The initial bounds are computed the
        /// same way BoundsWatcher computes later ones.
        /// </summary>
        protected virtual TransformFrame CreateTransformFrame(IElement[] elements, UIElement elementRelativeTo)
        {
            var frame = new TransformFrame
            {
                Bounds = elements.GetBounds(elementRelativeTo).ToRect(elements.GetBoardState())
            };
            return frame;
        }
    }
}
