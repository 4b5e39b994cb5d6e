/*
 * Base contract for touch gestures run by GestureController: an optional preview pass, a
 * recognition test, then start, delta and finish callbacks. The board and the triggered flag are
 * assigned from outside.
 */
using System;
using Sytazo.Paint.Selectors;

namespace Sytazo.Paint.Gestures
{
    public abstract class Gesture : IGesture, IComparable<Gesture>
    {
        public abstract Type[] AllowedModes
        {
            get;
        }

        public abstract int Frequency
        {
            get;
            set;
        }

        public abstract string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 在手势识别正式开始之前进行预处理。
        /// </summary>
        public virtual void OnPreviewGestureRecognizing(MultitouchEventArgs e)
        {

        }

        /// <summary>
        /// 返回是否能识别成当前手势。
        /// </summary>
        /// <returns>当前情形下是否能识别成当前手势。</returns>
        public abstract bool OnGestureRecognizing(MultitouchEventArgs e);

        /// <summary>
        /// 开始触碰事件。
        /// </summary>
        public abstract void OnGestureStarted(MultitouchEventArgs e);

        /// <summary>
        /// 触碰事件改变。
        /// </summary>
        public abstract void OnGestureDelta(MultitouchEventArgs e);

        /// <summary>
        /// 触碰事件结束。
        /// </summary>
        public abstract void OnGestureFinished(MultitouchEventArgs e);

        /// <summary>
        /// GestureController assigns this when registering or attaching; gestures reach the current
        /// slide and board state through it.
        /// </summary>
        protected internal Board InnerBoard
        {
            get;
            set;
        }

        /// <summary>
        /// The controller sets this when the gesture wins recognition and clears it after
        /// OnGestureFinished; only triggered gestures receive deltas.
        /// </summary>
        public bool IsGestureTriggered
        {
            get;
            set;
        }

        /// <summary>
        /// The result is negated so sorting puts the higher Frequency first; for example, 5 sorts
        /// before 2.
        /// </summary>
        public int CompareTo(Gesture other)
        {
            return -Frequency.CompareTo(other.Frequency);
        }
    }
}
