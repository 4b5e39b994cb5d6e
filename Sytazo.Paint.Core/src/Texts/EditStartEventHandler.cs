/*
 * Declares the handler signature for the start of an edit, sharing EditEventArgs with the
 * completion handler.
 */
using System;

namespace Sytazo.Paint.Texts
{
    public delegate void EditStartEventHandler(Object sender, EditEventArgs e);
}
