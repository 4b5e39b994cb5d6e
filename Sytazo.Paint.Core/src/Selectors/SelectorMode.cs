/*
 * Implements a rubber-band selection mode that tracks one device at a time. On device down it
 * records the start point and shows a trace adorner. A deferred step then clears the current
 * selection and starts a lasso. Moves extend the drawn rectangle and the lasso, record the latest
 * point, and restart a 300 ms idle timer. On release, or when the timer fires with the left mouse
 * button up, selection finishes. A release at the press position selects the hit element's group;
 * otherwise the elements whose bounds the down-to-last-point rectangle contains are selected.
 * Switching off finishes any pending selection and unselects the slide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Paint.BoardModes;
using Sytazo.Windows;
using Point = System.Windows.Point;
using Slide = Sytazo.Paint.Pages.Slide;

namespace Sytazo.Paint.Selectors
{
    /// <summary>
    /// 选择模式
    /// </summary>
    public class SelectorMode : Mode2
    {
        private readonly LassoSelectionTester _lassoSelectionTester;
        private SelectorTraceAdorner _traceAdorner;
        /// <summary>
        /// When false, moves do not add points to the drawn rectangle; SelectorWithoutTraceMode
        /// sets it false.
        /// </summary>
        private bool _isTraceAdorner;

        /// <summary>
        /// 落下
        /// </summary>
        private bool _isDown;
        /// <summary>
        /// 落下设备ID
        /// </summary>
        private int _downDeciceID;
        
        /// <summary>
        /// 创建选择 Timer
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// 延迟刷新，落下坐标点
        /// </summary>
        private Point _deviceDelayDownPoint;
        /// <summary>
        /// 延迟刷新，弹起坐标点
        /// </summary>
        private Point _deviceDelayUpPoint;
        /// <summary>
        /// 设备落下坐标点
        /// </summary>
        private SlidePoint _deviceDownPoint;
        /// <summary>
        /// 设备弹起坐标点
        /// </summary>
        private SlidePoint _deviceUpPoint;

        /// <summary>
        /// 是否已经初始化了服务器
        /// </summary>
        private bool _isServiceInitialized;

        private const double MilliSecondesDelay = 0;
        private const double MilliSecondesFinished = 300;

        /// <summary>
        /// Rectangle path. When no trace adorner exists it only resets state, so repeated calls
        /// select nothing more.
        /// </summary>
        private void FinishSelecting()
        {
            this._isDown = false;
            this._downDeciceID = 0;
            this._timer.Stop();
            if (null != _traceAdorner)
            {
                this.ClearTraceAdorner();
                _traceAdorner = null;

                SlideRect rect;
                // The corner with the larger X is passed first. For example, down (50,20) and up
                // (10,80) gives SlideRect(down, up).
                if (_deviceDownPoint.X > _deviceUpPoint.X)
                {
                    rect = new SlideRect(_deviceDownPoint, _deviceUpPoint);
                }
                else
                {
                    rect = new SlideRect(_deviceUpPoint, _deviceDownPoint);
                }

                IEnumerable<IElement> e = this.CurrentSlide.Elements.Where(x =>
                {
                    var element = x;
                    SlideRect bounds = element.GetBounds(this.CurrentSlide);
                    return rect.Contains(bounds);
                });

                // Materialised before Handle, so the Where filter runs exactly once.
                this.Handle(e.ToArray());
            }
        }

        /// <summary>
        /// Click path: selects whatever element lies under the release point.
        /// </summary>
        private void FinishSelecting(SlidePoint hitPoint)
        {
            this._isDown = false;
            this._downDeciceID = 0;
            this._timer.Stop();
            if (null != _traceAdorner)
            {
                this.ClearTraceAdorner();
                _traceAdorner = null;
                this._lassoSelectionTester.Reset();
                // When nothing is hit, the slide stays unselected, as RaiseDeviceDown already
                // cleared it.
                IElement hit = this.CurrentSlide.HitTest(hitPoint);
                if (hit != null)
                {
                    // Selects the hit element together with the other members of its group.
                    IElement[] elements = hit.GetElementsInTheSameGroup().ToArray();
                    this.Handle(elements);
                }
            }
        }

        protected void SetIsTraceAdorner(bool value)
        {
            this._isTraceAdorner = value;
        }

        public SelectorMode()
        {
            this.ProcessSingleTouchPointOnly = true;

            this._lassoSelectionTester = new LassoSelectionTester(this);

            this._timer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 0, 0, 300)
            };

            this._timer.Tick += (s, e) =>
            {
                // While the left mouse button is still held, the idle timer restarts, so a pause
                // mid-drag does not end the selection. Only the mouse is checked here.
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    this._timer.Stop();
                    this._timer.Start();
                    return;
                }

                // Finishes with the last move point as the second corner.
                FinishSelecting();
            };
            this.SetIsTraceAdorner(true);
        }

        protected override void OnSwitchOn()
        {
            if (!this._isServiceInitialized)
            {
                this._isServiceInitialized = true;
            }

            this.OnSwitchForCommon();

            Paint.Roaming.ElementRoaming.AttachedSlide = this.CurrentSlide;
            Paint.Roaming.ElementRoaming.IsEnabled = true;
        }

        /// <summary>
        /// Base switch-on plus a fresh lasso, without the roaming setup done in OnSwitchOn.
        /// </summary>
        protected void OnSwitchForCommon()
        {
            base.OnSwitchOn();
            this._lassoSelectionTester.Reset();
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            // Any pending rectangle selection is applied here and then cleared by the Unselect
            // that follows.
            this.FinishSelecting();
            this.CurrentSlide.Unselect();
            if (Paint.Roaming.ElementRoaming.IsEnabled)
            {
                Paint.Roaming.ElementRoaming.IsEnabled = false;
            }
        }

        protected override void OnDeviceDown(Sytazo.Paint.DeviceEventArgs e)
        {
            // A second device pressing while one is down is ignored.
            if (this._isDown)
            {
                return;
            }

            this._isDown = true;
            this._downDeciceID = e.DeviceId;
            this._deviceDownPoint = e.Position;

            if (null != _traceAdorner)
            {
                this.ClearTraceAdorner();
            }
            // Each press gets a new adorner, replacing any left from before.
            this._traceAdorner = this.CreateTraceAdorner();
            this.SetTraceAdorner();

            if (this._isTraceAdorner)
            {
                // The first point fixes the rectangle's anchor corner.
                this._traceAdorner.AddRectPoint(this._deviceDownPoint.ToPoint(this.State), true);
            }
            DispatcherTask.Start(MilliSecondesDelay, () =>
            {
                this.RaiseDeviceDown(e);
            });
        }

        private void RaiseDeviceDown(Sytazo.Paint.DeviceEventArgs e)
        {
            Point p = e.Position.ToPoint(this.State);
            this._deviceDelayDownPoint = p;
            // Any existing selection is cleared at the start of every press.
            this.AttachedBoard.CurrentSlide.Unselect();

            // Reset acts only while a press is active and clears its adorner and lasso.
            if (!this.AttachedBoard.IsModeEventEnable)
            {
                this.Reset();
                return;
            }
            this._lassoSelectionTester.Reset();
            // The lasso gets slide coordinates, while the adorner gets points converted with the
            // board state.
            this._lassoSelectionTester.AddPointToLasso((Point)e.Position);
        }

        protected override void OnDeviceMove(Sytazo.Paint.DeviceEventArgs e)
        {
            if (!this.AttachedBoard.IsModeEventEnable)
            {
                this.Reset();
                return;
            }
            // Moves from any device other than the pressing one are ignored.
            if (e.DeviceId != this._downDeciceID)
            {
                return;
            }
            // No adorner means no active gesture, for example after Reset.
            if (null == _traceAdorner)
            {
                return;
            }
            Point p = e.Position.ToPoint(this.State);
            if (this._isTraceAdorner)
            {
                this._traceAdorner.AddRectPoint(p, false);
            }
            this._lassoSelectionTester.AddPointToLasso((Point)e.Position);
            // The latest move is the second corner if the idle timer ends the selection.
            this._deviceUpPoint = e.Position;
            this._timer.Stop();
            this._timer.Start();
        }

        protected override void OnDeviceUp(Sytazo.Paint.DeviceEventArgs e)
        {
            // Set before the deferred callback so FinishSelecting uses the release point as the
            // second corner.
            this._deviceUpPoint = e.Position;
            DispatcherTask.Start(MilliSecondesDelay, () =>
            {
                this._deviceDelayUpPoint = e.Position.ToPoint(this.State);

                if (!this.AttachedBoard.IsModeEventEnable)
                {
                    this.Reset();
                    // Reset has already cleared the adorner, so this call only stops the timer and
                    // clears the state.
                    this.FinishSelecting();
                    return;
                }
                if (e.DeviceId != this._downDeciceID)
                {
                    this.FinishSelecting();
                    return;
                }
                // Exact equality: any movement at all, even a fraction, takes the rectangle path.
                if (this._deviceDelayUpPoint == this._deviceDelayDownPoint)
                {
                    this.FinishSelecting(e.Position);
                }
                else
                {
                    this.FinishSelecting();
                }
            });
        }

        /// <summary>
        /// No alignment is applied; positions are used as given.
        /// </summary>
        protected override SlidePoint AlignDevicePointOverride(SlidePoint originPosition, ElementAlignments alignments)
        {
            return originPosition;
        }

        protected virtual void HandleSelectDown(Point position)
        {
            this.CurrentSlide.SelectDown(position);
        }

        protected virtual void HandleSelectMove(Point position)
        {
            this.CurrentSlide.SelectMove(position);
        }

        protected virtual void HandleSelectUp(Point position)
        {
            this.CurrentSlide.SelectUp(position);
        }

        /// <summary>
        /// Override point for what happens with the chosen elements.
        /// </summary>
        protected virtual void Handle(IElement[] selectedElements)
        {
            this.CurrentSlide.Select(selectedElements);
        }

        protected virtual void ClearTraceAdorner()
        {
            this.AdornerLayer.Remove(this._traceAdorner);
        }

        protected virtual void SetTraceAdorner()
        {
            this.AdornerLayer.Add(this._traceAdorner);
        }

        protected virtual SelectorTraceAdorner CreateTraceAdorner()
        {
            return new SelectorTraceAdorner(this.CurrentSlide.ParentBoard.EventSource);
        }

        /// <summary>
        /// Looked up on each access rather than cached, so it follows the current slide's board.
        /// </summary>
        private AdornerLayer AdornerLayer
        {
            get
            {
                return AdornerLayer.GetAdornerLayer(this.CurrentSlide.ParentBoard.EventSource);
            }
        }

        /// <summary>
        /// Abandons the gesture without selecting anything, and does nothing when no press is
        /// active.
        /// </summary>
        private void Reset()
        {
            if (!this._isDown)
            {
                return;
            }

            this._isDown = false;
            this._downDeciceID = 0;
            this._timer.Stop();
            if (null != _traceAdorner)
            {
                this.ClearTraceAdorner();
                _traceAdorner = null;
                this._lassoSelectionTester.Reset();
            }
        }
    }

    /// <summary>
    /// 不要轨迹画刷的Selection
    /// </summary>
    public class SelectorWithoutTraceMode:SelectorMode
    {
        /// <summary>
        /// Selection still works the same way; only the drawn rectangle is skipped.
        /// </summary>
        public SelectorWithoutTraceMode()
        {
            SetIsTraceAdorner(false);
        }
    }
}
