/*
 * Tracks whether a non-blackboard input is under way in the mode pipeline, so that blackboard
 * touches can wait for it. A start whose id is below the blackboard id offset sets the flag. Any
 * completion clears the flag and raises InputCompleted, which
 * FourSidesInfraredBlackboardInputDataSource uses to replay the touches it queued.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    public class BlackboardFilter : ActiveModeFilter
    {
        private readonly IBlackboard _blackboard;
        
        public event EventHandler InputCompleted;
        
        public BlackboardFilter(IBlackboard blackboard)
        {
            _blackboard = blackboard;
            IsEnabled = true;
        }
        
        public bool IsMainScreenFirstInputing
        {
            get;
            private set;
        }

        public Mode ActiveMode => ActiveModeController.ActiveMode;

        /// <summary>
        /// This filter only watches input and never activates a mode of its own.
        /// </summary>
        protected override Mode GetTargetMode() => null;

        /// <summary>
        /// MCUConnector shifts its ids to 256 and up, so only starts from other sources set the
        /// flag.
        /// </summary>
        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            if (e.Id < MCUConnector.TouchPointIDOffset)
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
