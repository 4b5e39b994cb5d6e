/*
 * Exposes a step length, a step count and callbacks that each draw at a Point.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    internal interface IRoadStroke
    {
        double StepLength { get; }

        int StepAmount { get; }

        IList<Action<DrawingContext, Point>> DrawActions { get; }
    }
}
