/*
 * Internal stroke drawn in steps, holding a step length, a step count and a list of drawing
 * actions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    internal interface IRoadStroke
    {
        int StepLenghth { set; get; }
        int StepAmount { set; get; }
        IList<Action<DrawingContext>> DrawActions { set; get; }
    }
}
