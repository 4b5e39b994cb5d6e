/*
 * Keeps a flag that is set when an input with an Id below 256 starts, and clears it on any input
 * completion. On that completion it raises InputCompleted, which the input data source uses to
 * replay touches it held back while the flag was set.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using System;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public class BlackboardFilter : ActiveModeFilter
    {
        private readonly Blackboard _blackboard;

        public BlackboardFilter(Blackboard blackboard)
        {
            _blackboard = blackboard;
            IsEnabled = true;
        }

        /// <summary>
        /// 是否正在输入
        /// </summary>
        public bool IsMainScreenFirstInputing { get; private set; }

        public Mode ActiveMode => ActiveModeController.ActiveMode;

        public event EventHandler InputCompleted;

        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            // MCUConnector adds 256 (TouchPointIDOffset) to each board touch ID, so its touches
            // stay above this threshold and don't set the flag.
            if (e.Id < 256)
            {
                IsMainScreenFirstInputing = true;
            }
        }

        protected override void OnInputCompleted(ModeInputEventArgs e)
        {
            IsMainScreenFirstInputing = false;
            InputCompleted?.Invoke(this, null);
        }
    }
}
