using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Inks.FourSidesInfraredBlackboard;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using System;

namespace Sytazo.Paint.FourSidesInfraredBlackboardSDK
{
    /// <summary>
    /// The program's side of <see cref="IBlackboard"/>. While blackboard contacts are down, the board
    /// runs <see cref="FourSidesInfraredBlackboardMixMode"/> over the screen's mode, so the contacts
    /// write (or, for a large contact, erase) and the screen keeps its own mode. A board that already
    /// writes, or erases for an eraser contact, takes the contacts itself. The screen's mode comes
    /// back when the last contact lifts.
    /// </summary>
    public class Blackboard : IBlackboard
    {
        private int _contacts;
        private bool _isEraser;
        private Mode _screenMode;
        private FourSidesInfraredBlackboardMixMode _mixMode;
        private Func<DeviceInputEventArgs, Slide, bool> _screenEraserGesture;

        public Blackboard(Board board)
        {
            Board = board;
        }

        public Board Board { get; }

        /// <summary>
        /// The program has no drag that holds blackboard input.
        /// </summary>
        public IDragElementModeOperation DragElementModeOperation => null;

        public void StartEnsureEraserMode() => Start(true);

        public void EndEnsureEraserMode() => End();

        public void StartEnsurePenMode() => Start(false);

        public void EndEnsurePenMode() => End();

        /// <summary>
        /// Called just before the contact's down is raised, so the mix mode's eraser question for
        /// that down is answered with <paramref name="isEraser"/>.
        /// </summary>
        private void Start(bool isEraser)
        {
            _contacts++;
            _isEraser = isEraser;
            if (_mixMode != null || (isEraser ? Board.Mode is EraserMode : Board.Mode is WritingPenMode))
            {
                return;
            }
            var settings = Board.GetSettings<EraserGestureSettings>();
            _screenEraserGesture = settings.OnIsEraserGestureByInputArgs;
            settings.OnIsEraserGestureByInputArgs = (e, slide) =>
                e.Id >= FourSidesInfraredBlackboardMixMode.BlackboardTouchPointIDOffset
                    ? _isEraser
                    : _screenEraserGesture?.Invoke(e, slide) == true;
            _screenMode = Board.Mode;
            Board.Mode = _mixMode = new FourSidesInfraredBlackboardMixMode(_screenMode);
        }

        private void End()
        {
            if (--_contacts > 0 || _mixMode == null)
            {
                return;
            }
            Board.GetSettings<EraserGestureSettings>().OnIsEraserGestureByInputArgs = _screenEraserGesture;
            // A mode chosen meanwhile stays.
            if (Board.Mode == _mixMode)
            {
                Board.Mode = _screenMode;
            }
            _mixMode = null;
            _screenMode = null;
        }
    }
}
