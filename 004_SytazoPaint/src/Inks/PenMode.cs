/*
 * Base for drawing modes that turn each device's input into a live DynamicInk on the slide's
 * adorner layer and then hand it to AddInkIntoSlide. Inks are kept per device id from down through
 * move to up. On up, a stroke is added at once if it lasted longer than
 * MinDrawingTimeInMilliseconds or if DelayInserting is off. Shorter strokes stay visible and are
 * added by a DispatcherTask once the remaining time has passed. Switching off removes live inks
 * and settles any that are still queued. Subclasses supply CreateDynamicInk and AddInkIntoSlide
 * and can react through the OnWriting hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using Sytazo.Documents;
using Sytazo.Paint.Operations;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;
using DeviceType = Sytazo.Windows.Input.DeviceType;

namespace Sytazo.Paint.Inks
{
    public abstract class PenMode : Mode
    {
        /// <summary>
        /// Short strokes waiting for their delayed insert. A stroke still in this list when its
        /// timer fires is added; taking it out first cancels the add.
        /// </summary>
        private readonly List<DynamicInk> _inksToAddIntoSlide = new List<DynamicInk>();

        protected abstract DynamicInk CreateDynamicInk();

        public bool DelayInserting { get; set; } = true;

        public bool IsTouchWritingEnabled { get; set; } = true;

        public double MinDrawingTimeInMilliseconds { get; set; } = 300;

        protected PenMode()
        {
            IsElementInteractionEnabled = false;
            IsTouchCursorVisible = false;
        }

        public bool IsBezierInterpolationEnabled { get; set; }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch && !IsTouchWritingEnabled)
            {
                return;
            }

            // Any leftover ink for the same id is dropped first, because AddDynamicInk uses
            // Dictionary.Add, which throws on a duplicate key.
            if (GetDynamicInk(e.Id) != null)
            {
                DeleteDynamicInk(e.Id);
            }

            var dynamicInk = AddDynamicInk(e.Id);
            dynamicInk.AppendPoints(e.GetTouchPoints().Select(x => x.ToStylusPoint()).ToArray());
           
            OnWritingStarted(e, dynamicInk.InkId);
        }

        protected virtual void OnWritingStarted(ModeInputEventArgs modeInputEventArgs, string dynamicInkId)
        {

        }

        protected virtual void OnWritingContinued(ModeInputEventArgs modeInputEventArgs, string dynamicInkInkId)
        {
           
        }

        protected virtual void OnWritingCompleted(ModeInputEventArgs modeInputEventArgs, string dynamicInkInkId, Ink dynamicInkInk)
        {

        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch && !IsTouchWritingEnabled)
            {
                return;
            }

            // A move with no tracked ink for this id starts a new ink here.
            var dynamicInk = GetDynamicInk(e.Id) ?? AddDynamicInk(e.Id);
            dynamicInk.AppendPoints(e.GetTouchPoints().Select(x => x.ToStylusPoint()).ToArray());
            OnWritingContinued(e, dynamicInk.InkId);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            if (e.Type == DeviceType.Touch && !IsTouchWritingEnabled)
            {
                return;
            }

            var dynamicInk = GetDynamicInk(e.Id);
            // An up with no tracked ink for this id does nothing.
            if (dynamicInk == null)
            {
                return;
            }
            dynamicInk.AppendPoints(e.GetTouchPoints().Select(x => x.ToStylusPoint()).ToArray());

            var duration = (DateTime.Now - dynamicInk.CreatedTime).TotalMilliseconds;
            // With the default 300, a stroke lasting 450 is added now, while one lasting 120 waits
            // 180 more.
            if (duration > MinDrawingTimeInMilliseconds || !DelayInserting)
            {
                DeleteDynamicInk(e.Id, true);
                AddInkIntoSlide(dynamicInk);
                OnWritingCompleted(e, dynamicInk.InkId, dynamicInk.Ink);
            }
            else
            {
                // Only the dictionary entry is removed, so the visual stays on screen until the
                // delayed add and the same id can start a new ink meanwhile.
                DeleteDynamicInk(e.Id, false);
                _inksToAddIntoSlide.Add(dynamicInk);
                DispatcherTask.Start(MinDrawingTimeInMilliseconds - duration, () =>
                {
                    // 可能切走模式的时候这个 lambada 表达式还没调用，会添加一笔内测 ink，防止添加不上去，这里重新检查
                    if (CurrentSlide == null)
                    {
                        return;
                    }
                    // The visual removal is posted to the dispatcher rather than done inline.
                    DeleteDynamicInk(dynamicInk, false);
                    if (_inksToAddIntoSlide.Contains(dynamicInk))
                    {
                        _inksToAddIntoSlide.Remove(dynamicInk);
                        AddInkIntoSlide(dynamicInk);
                        OnWritingCompleted(e, dynamicInk.InkId, dynamicInk.Ink);
                    }
                });
            }
        }

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();
            TouchDebugger.CheckDebug();
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            // Any queued stroke still shown has its visual removed immediately below, and is then
            // added or discarded by its age.
            DeleteAllDynamicInks();

            // 切走之后，把本模式下生成的没有画完的一笔画完
            foreach (var ink in _inksToAddIntoSlide)
            {
                DeleteDynamicInk(ink, true);

                // 如果画的时间特别短，是个误操作，就直接舍弃掉
                if (ink.CreatedTime.IsWithin(MinDrawingTimeInMilliseconds))
                {
                    continue;
                }
                AddInkIntoSlide(ink);
            }
            // Clearing the list makes any pending timer find its ink missing and skip the add.
            _inksToAddIntoSlide.Clear();
        }

        protected BoardState State => Board.GetState(CurrentSlide);

        /// <summary>
        /// The default does nothing; subclasses decide how a finished ink becomes an element on the
        /// slide.
        /// </summary>
        protected internal virtual void AddInkIntoSlide(DynamicInk dynamicInk)
        {
        }

        /// <summary>
        /// Live inks by device id. An ink leaves this map on up even while its visual is still
        /// shown.
        /// </summary>
        readonly Dictionary<int, DynamicInk> _dynamicInks = new Dictionary<int, DynamicInk>();

        internal DynamicInk AddDynamicInk(int deviceId)
        {
            var ink = CreateDynamicInk();
            ink.IsBezierInterpolationEnabled = IsBezierInterpolationEnabled;
            _dynamicInks.Add(deviceId, ink);
            // Without a slide or adorner layer nothing is shown, but the ink is still tracked.
            DynamicInkLayer?.Add(ink);
            return ink;
        }

        internal void DeleteDynamicInk(int deviceId, bool deleteVisial = true)
        {
            if (deleteVisial)
            {
                // The indexer throws if deviceId is absent, so callers confirm the entry before
                // removing its visual.
                DynamicInkLayer?.Remove(_dynamicInks[deviceId]);
            }
            _dynamicInks.Remove(deviceId);
        }

        /// <summary>
        /// Removes only the visual, not a dictionary entry. It does nothing without a slide or
        /// adorner layer, and when immediately is false the removal is posted to the layer's
        /// dispatcher.
        /// </summary>
        internal void DeleteDynamicInk(DynamicInk dynamicInk, bool immediately = true)
        {
            if (CurrentSlide == null)
            {
                return;
            }

            var inkLayer = DynamicInkLayer;
            if (inkLayer == null)
            {
                return;
            }
            if (immediately)
            {
                inkLayer.Remove(dynamicInk);
            }
            else
            {
                inkLayer.Dispatcher.BeginInvoke(() =>
                {
                    inkLayer.Remove(dynamicInk);
                });
            }
        }

        internal DynamicInk GetDynamicInk(int id)
        {
            DynamicInk result;
            if (_dynamicInks.TryGetValue(id, out result))
            {
                return result;
            }
            return null;
        }

        internal void DeleteAllDynamicInks()
        {
            // Keys are copied first because DeleteDynamicInk removes entries during the loop.
            foreach (var key in _dynamicInks.Keys.ToArray())
            {
                DeleteDynamicInk(key);
            }
        }

        internal DynamicInk[] GetAllDynamicInks()
        {
            return _dynamicInks.Values.ToArray();
        }

        protected void InsertAddingOperation(Element element)
        {
            // Nothing is recorded when the board returns no undo provider.
            Board.GetUndoRedoProvider(CurrentSlide)?.Insert(new AddElementsOperation(CurrentSlide, element));
        }

        /// <summary>
        /// AdornerLayer.GetAdornerLayer returns null when the slide has no adorner layer above it,
        /// and callers then skip showing or removing visuals.
        /// </summary>
        private AdornerLayer DynamicInkLayer => CurrentSlide == null ? null : AdornerLayer.GetAdornerLayer(CurrentSlide);
    }
}
