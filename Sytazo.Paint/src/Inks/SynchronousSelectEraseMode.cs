/*
 * Composite eraser mode whose only operation passes selected inks on for synchronized deletion.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    public class SynchronousSelectEraseMode : CompositeMode, IEraserMode
    {
        /// <summary>
        /// 同步选择擦除模式
        /// </summary>
        public SynchronousSelectEraseMode()
        {
            ModeOperations.Add(new SynchronousSelectionEraseModeOperation());
        }
    }
}
