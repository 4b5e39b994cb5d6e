/*
 * Extends IPaintTextEditors with an event carrying InternalTextEditorCollectionChangedEventArgs.
 */
using System;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    public interface INotifyTextEditorCollectionChanged : IPaintTextEditors
    {
        event EventHandler<InternalTextEditorCollectionChangedEventArgs> TextEditorCollectionChanged;
    }
}
