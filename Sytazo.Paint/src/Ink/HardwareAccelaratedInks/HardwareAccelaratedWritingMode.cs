/*
 * A writing mode that drives an IHardwareAccelaratedInk from the provider. Switching the mode on
 * launches the ink, and switching it off stops and exits it. A starting stroke starts the ink.
 * Completed strokes, canceled strokes, window deactivation and a delayed multi-finger check all
 * stop it. The mode keeps the stylus device ids of strokes in progress and the touch ids seen on
 * device-down, and it compares the two after a delay. The flags hardwareAccelaratedInkWritingStart
 * and hasCursorWithDeviceUp make the ink start at most once until WritingStop clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input.StylusPlugIns;
using Sytazo.Diagnostics.Trace;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    /// <summary>
    /// 硬件加速书写模式
    /// </summary>
    public class HardwareAccelaratedWritingMode : WritingMode
    {
        /// <summary>
        /// Device ids of strokes in progress. OnWritingStarted adds nonzero ids, and completion,
        /// cancel and DeviceUp remove them.
        /// </summary>
        private readonly List<int> _stylusDeviceIdList = new();

        /// <summary>
        /// Touch ids reported by DeviceDown. CheckTouchDown uses them to decide whether every
        /// active stroke came from a recorded touch.
        /// </summary>
        private readonly List<int> downTouchIds = new();

        /// <summary>
        /// Number of CheckTouchDown callbacks still pending. Only the callback that brings it back
        /// to zero does the check.
        /// </summary>
        private int multiTouchWritingCheck;

        /// <summary>
        /// True once the ink's WritingStart reported success. While it is true, further starts are
        /// skipped. WritingStop clears it.
        /// </summary>
        private bool hardwareAccelaratedInkWritingStart;

        /// <summary>
        /// While true, WritingStart does nothing. WritingStop, switching on or off, and a completed
        /// stroke reset it to false.
        /// </summary>
        private bool hasCursorWithDeviceUp;

        public HardwareAccelaratedWritingMode()
        {
            DeviceDown += HardwareAccelaratedWritingMode_DeviceDown;
            // Removing the id on device-up keeps a lifted device from holding the list non-empty,
            // which would otherwise block the stop in OnWritingCompleted.
            DeviceUp += (_, args) => { _stylusDeviceIdList.Remove(args.Id); };
        }

        private void HardwareAccelaratedWritingMode_DeviceDown(object sender, ModeInputEventArgs e)
        {
            // Ids 0 and -1 are not recorded, so they never count as a recorded touch in
            // CheckTouchDown.
            if (e.Id != 0 && e.Id != -1)
            {
                downTouchIds.Add(e.Id);
            }
        }

        private static HardwareAccelaratedWritingMode _instance;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static HardwareAccelaratedWritingMode Instance =>
            _instance ?? (_instance = new HardwareAccelaratedWritingMode());

        protected override void OnSwitchOn()
        {
            // The tracer and ink settings are read from the slide before launching, so logging and
            // the ink see the current slide's settings.
            Tracer = CurrentSlide.GetSettings<TraceSettings>().Tracer;

            InkBoardSettings = CurrentSlide.GetSettings<InkBoardSettings>();

            base.OnSwitchOn();
            WritingLaunch();
            _stylusDeviceIdList.Clear();
            hasCursorWithDeviceUp = false;
            // 当窗口失去焦点时停止硬件加速书写
            var window = Window.GetWindow(CurrentSlide);
            if (window is not null)
            {
                // Removing the handler before adding it keeps repeated switch-ons from subscribing
                // twice.
                window.Deactivated -= Window_Deactivated;
                window.Deactivated += Window_Deactivated;
            }
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            _stylusDeviceIdList.Clear();
            // The ink is stopped before it is exited, so a stroke still in progress is ended
            // first.
            WritingStop();
            WritingExit();
            hasCursorWithDeviceUp = false;
            var window = Window.GetWindow(CurrentSlide);
            if (window is not null)
            {
                window.Deactivated -= Window_Deactivated;
            }
        }

        protected internal override void OnWritingStarted(RawStylusInput rawStylusInput, WritingContext context)
        {
            Log("开始书写");

            // For device id 0 the list and the delayed check are skipped, but the ink is still
            // started below.
            if (rawStylusInput.StylusDeviceId != 0)
            {
                _stylusDeviceIdList.Add(rawStylusInput.StylusDeviceId);
                // If two strokes start within the delay, the counter reaches 2. The first callback
                // drops it to 1 and returns, and only the second callback checks.
                multiTouchWritingCheck++;
                //检测多手指书写情况
                DispatcherTask.Start(MinDrawingTimeInMilliseconds, CheckTouchDown);
            }

            WritingStart();
            base.OnWritingStarted(rawStylusInput, context);
        }

        protected internal override void OnWritingCanceled(int deviceId, Element ink)
        {
            Log("书写完成");
            base.OnWritingCanceled(deviceId, ink);
            _stylusDeviceIdList.Remove(deviceId);
            hasCursorWithDeviceUp = true;
            // A cancel stops the ink even when other devices are still writing.
            WritingStop();
        }

        protected internal override void OnWritingCompleted(int deviceId, Element ink)
        {
            Log("书写完成");
            base.OnWritingCompleted(deviceId, ink);
            _stylusDeviceIdList.Remove(deviceId);
            // The ink stops only when the last stroke in progress completes. For example, with ids
            // {3, 5}, completing 3 leaves 5 and the ink keeps running.
            if (_stylusDeviceIdList.Count == 0)
            {
                WritingStop();
            }
            hasCursorWithDeviceUp = false;
        }

        /// <summary>
        /// 墨迹属性
        /// </summary>
        private InkBoardSettings InkBoardSettings { get; set; }

        private void CheckTouchDown()
        {
            multiTouchWritingCheck--;
            // Returns if other checks are still pending, or if every active id was seen on
            // DeviceDown; an empty list also passes. For example, with active {5, 7} and recorded
            // touches {5}, 7 fails the test and the ink is stopped.
            if (multiTouchWritingCheck != 0 ||
                _stylusDeviceIdList.All(t => downTouchIds.Any(touch => touch == t)))
            { return; }

            WritingStop();
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.WritingStop();
        }

        /// <summary>
        /// 硬件加速
        /// </summary>
        private IHardwareAccelaratedInk HardwareAccelaratedInk { get; set; }

        private void WritingLaunch()
        {
            HardwareAccelaratedInk = HardwareAccelaratedInkProvider.GetHardwareAccelaratedInk(CurrentSlide);
            HardwareAccelaratedInk?.WritingLaunch();
        }

        private void WritingStart()
        {
            // The start is skipped after a cancel, when the ink is already started, or when no
            // provider rule supplied an ink.
            if (hasCursorWithDeviceUp || hardwareAccelaratedInkWritingStart || this.HardwareAccelaratedInk is null)
            { return; }
            // If the ink declines, for example because the stroke is too thick, the flag stays
            // false and the next stroke tries again.
            hardwareAccelaratedInkWritingStart = HardwareAccelaratedInk.WritingStart();
        }

        private void WritingStop()
        {
            // Both flags are cleared so the next stroke can start the ink again.
            HardwareAccelaratedInk?.WritingStop();
            hasCursorWithDeviceUp = false;
            hardwareAccelaratedInkWritingStart = false;
        }

        private void WritingExit()
        {
            HardwareAccelaratedInk?.WritingExit();
        }

        /// <summary>
        /// 追踪器
        /// </summary>
        private ITracer Tracer { get; set; }

        private void Log(string str)
        {
            // The text follows the millisecond value with no separator between them.
            Tracer?.Trace("硬件加速",DateTime.Now + " " +DateTime.Now.Millisecond + str);
        }
    }
}
