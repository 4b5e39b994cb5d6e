/*
 * Detects double clicks from the input events the InputProcessor routes to it and raises
 * DoubleClicked on the second valid completed click. The hooks run a small state machine over
 * shared fields. InputStarting records the pending first input and its start time. The device
 * hooks drop the pair on palm rejection, on a different pointer id, or on movement beyond the
 * hit-test tolerance. InputCompleted counts clicks that are still valid and within 500 ms of that
 * start. Clean resets every field, and switching on or off starts from that clean state.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;


namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// DoubleClick 事件转换器。
    /// </summary>
    /// <remarks>
    /// 在实例化类时会向事件管理器自动注册。
    ///
    /// ## 双击事件间隔
    ///
    /// 500ms。
    ///
    /// ## 双击事件跳变值
    ///
    /// 由当前页面的 ThresholdBoardSettings.HitTestTolerance 决定。
    /// </remarks>
    public class DoubleClickEventConverter : EventConverter
    {
        public event EventHandler<ModeInputEventArgs> DoubleClicked;
        /// <summary>
        /// This is assigned in OnSwitchOn, so distance checks need the converter to be switched on
        /// first; the tolerance is read from the current slide's settings on first use.
        /// </summary>
        private Lazy<DeviceInputDoubleDifferentialValue> HitTestTolerance { get; set; }
        private ModeInputEventArgs FirstInput             { get; set; }
        private ModeInputEventArgs PreInput               { get; set; }
        private             bool               IsDoubleClick          { get; set; }
        private             DateTime           PreInputTime           { get; set; }
        private             int                ClickCount             { get; set; }
        private readonly    TimeSpan           MaxDoubleClickTime = TimeSpan.FromMilliseconds(500);


        public DoubleClickEventConverter(InputProcessor inputProcessor) : base(inputProcessor)
        {
        }

        /// <summary>
        /// 检查两个点的距离。
        /// </summary>
        /// <returns>不大于指定的值返回 <c>true</c>，否则返回 <c>false</c>。</returns>
        private bool CheckDistance(Point a, Point b, DeviceType type)
        {
            // Each axis is tested on its own, so the accepted area is a square: with a tolerance
            // of 4, a move of 3 by 3 passes but a move of 0 by 5 fails.
            return Math.Abs(a.X - b.X) <= GetTolerance(type) &&
                   Math.Abs(a.Y - b.Y) <= GetTolerance(type);
        }

        /// <summary>
        /// 检查双击时间。
        /// </summary>
        /// <returns>当双击间隔时间小于设定阈值时则返回 <c>true</c>，否则返回 <c>false</c>。</returns>
        private bool CheckTime()
        {
            // The default time means no first click is pending, and that counts as out of time.
            if (PreInputTime == default)
                return false;

            // The window is measured from the start of the first click: starting at 0 ms, a second
            // click that completes at 400 ms counts, while one that completes at 550 ms does not.
            return DateTime.Now - PreInputTime < MaxDoubleClickTime;
        }

        /// <summary>
        /// 获得特定操作类型的容差。
        /// </summary>
        private double GetTolerance(DeviceType type) => type switch
        {
            DeviceType.Mouse  => HitTestTolerance.Value.Mouse,
            DeviceType.Stylus => HitTestTolerance.Value.Stylus,
            DeviceType.Touch  => HitTestTolerance.Value.Touch,
            _                 => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };


        private void Clean()
        {
            IsDoubleClick = false;
            PreInput      = null;
            FirstInput    = null;
            ClickCount    = 0;
            PreInputTime  = default;
        }

        private void OnDoubleClicked(ModeInputEventArgs e)
        {
            DoubleClicked?.Invoke(this, e);
        }

        protected override void OnSwitchOn()
        {
            // A new Lazy is made when there is none or the old one has already been read, so each
            // switch-on picks up the tolerance of whichever slide is current at the next check.
            if (HitTestTolerance == null || HitTestTolerance.IsValueCreated)
                HitTestTolerance = new Lazy<DeviceInputDoubleDifferentialValue>(() => CurrentSlide.GetSettings<Paint.Framework.Settings.ThresholdBoardSettings>().HitTestTolerance);
            Clean();
        }

        protected override void OnSwitchOff()
        {
            Clean();
        }


        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            // A new input that comes too late or too far from the pending first click discards it,
            // and this input then becomes the new first click.
            if (PreInput != null)
                if (!(CheckTime() &&
                      CheckDistance(e.Position, PreInput.Position, e.Type)))
                    Clean();

            FirstInput    = e;
            IsDoubleClick = true;
            // PreInput and its time are kept from the first click, so the second click is measured
            // against where and when the first one began.
            if (PreInput == null)
            {
                PreInput     = e;
                PreInputTime = DateTime.Now;
            }
        }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (e.VirtualType == VirtualDeviceType.PalmReject)
            {
                Clean();
                return;
            }

            if (FirstInput == null)
            {
                Clean();
                return;
            }

            // A down from a different pointer id than the one that started the input abandons the
            // pair.
            IsDoubleClick = e.Id == FirstInput.Id;
            if (!IsDoubleClick)
                Clean();
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (e.VirtualType == VirtualDeviceType.PalmReject)
            {
                Clean();
                return;
            }

            if (!IsDoubleClick)
                return;

            if (FirstInput == null)
            {
                Clean();
                return;
            }

            // Moving too far only clears the flag, and the pending state is dropped when the input
            // completes.
            if (!CheckDistance(e.Position, FirstInput.Position, e.Type))
                IsDoubleClick = false;
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            if (e.VirtualType == VirtualDeviceType.PalmReject)
                Clean();

            if (FirstInput == null)
            {
                Clean();
                return;
            }
        }

        protected override void OnInputCompleted(ModeInputEventArgs e)
        {
            if (!IsDoubleClick)
            {
                Clean();
                return;
            }

            if (!CheckTime())
            {
                Clean();
                return;
            }

            // The first valid completion makes ClickCount 1; the second makes it 2, raises
            // DoubleClicked and resets, so a third click starts a new pair.
            ClickCount++;
            if (ClickCount == 2)
            {
                OnDoubleClicked(e);
                Clean();
            }
        }
    }
}
