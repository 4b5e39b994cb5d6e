/*
 * Declares the handler signature for circumcircle visibility changes, taking
 * CircleVisibilityChangedArgs.
 */
using System;

namespace Sytazo.Paint.Figures
{
    public delegate void CircumcircleVisibilityChangedHandler(Object sender, CircleVisibilityChangedArgs e);
}
