/*
 * Composite mode whose only operation, added in the constructor, is
 * SynchronousSelectionEraseModeOperation.
 */
using Sytazo.Paint.Interaction;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Selections;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Modes
{
    /// <summary>
    /// 框选并同步擦除模式
    /// </summary>
    public class SynchronousSelectEraseMode : CompositeMode
    {
        public SynchronousSelectEraseMode()
        {
            ModeOperations.Add(new SynchronousSelectionEraseModeOperation());
        }
    }
}
