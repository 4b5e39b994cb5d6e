/*
 * Declares the handler signature for edit completion, taking EditEventArgs as the start handler
 * does.
 */
using System;

namespace Sytazo.Paint.Texts
{
    public delegate void EditCompleteEventHandler(Object sender, EditEventArgs e);
}
