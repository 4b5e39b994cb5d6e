/*
 * A result that can throw a caller-given exception, stepped over when debugging.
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
