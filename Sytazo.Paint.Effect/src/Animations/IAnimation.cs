/*
 * Contract shared by the animations: each binds to an owner element, has a duration and start
 * delay, can be started, stopped and saved, and signals completion.
 */
using Sytazo.Windows.Storage;
using System;
using System.ComponentModel;
using System.Windows;

namespace Sytazo.Paint.Effect.Animations
{
    public interface IAnimation : ISavable, IExtensible<IAnimation>, INotifyPropertyChanged
    {
        UIElement Owner { get; set; }

        TimeSpan Duration { get; set; }

        TimeSpan BeginTime { get; set; }

        event EventHandler Completed;

        void Begin();

        void Stop();
    }
}
