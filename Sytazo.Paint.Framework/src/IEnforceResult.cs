/*
 * Result type exposing OtherwiseThrow, which takes an exception object built by the caller.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IEnforceResult
    {
        [DebuggerStepThrough]
        void OtherwiseThrow(Exception exception);
    }
}
