/*
 * Attaches to a UIElement event source, with an optional container getter that defaults to null,
 * and raises down, move, hover and up input events.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public interface IModeInputSource
    {
        void Attach(UIElement eventSource, Func<UIElement> getContainer = null);

        void Detach();

        event ModeInputEventHandler InputDown;

        event ModeInputEventHandler InputMove;

        event ModeInputEventHandler InputHover;

        event ModeInputEventHandler InputUp;
    }
}
