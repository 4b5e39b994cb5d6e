/*
 * Three events marking the start, each step and the end of a manipulation.
 */
using System;

namespace Sytazo.Paint.Geometry3D
{
    public interface IManipulator
    {
        event EventHandler ManipulationStarted;
        event EventHandler ManipulationCompleted;
        event EventHandler ManipulationDelta;
    }
}
