/*
 * Declares the handler signature for incircle visibility changes, taking
 * CircleVisibilityChangedArgs.
 */
using System;

namespace Sytazo.Paint.Figures
{
    public delegate void IncircleVisibilityChangedHandler(Object sender,CircleVisibilityChangedArgs e);
}
