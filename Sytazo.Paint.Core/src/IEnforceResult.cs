/*
 * Declares OtherwiseThrow, which takes an Exception and is marked with DebuggerStepThrough.
 */
using System;
using System.Diagnostics;

namespace Sytazo.Paint
{
    public interface IEnforceResult
    {
        [DebuggerStepThrough]
        void OtherwiseThrow(Exception exception);
    }
}
