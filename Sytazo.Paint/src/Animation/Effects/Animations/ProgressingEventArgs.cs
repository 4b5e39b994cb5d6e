/*
 * Carries the animations in play to handlers of a progress change; the constructor keeps the
 * sequence reference it is given, so a lazy query is evaluated only when a handler enumerates it.
 */
using System;
using System.Collections.Generic;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations;

/// <summary>
/// 进度更改时发生的事件参数
/// </summary>
public class ProgressingEventArgs : EventArgs
{
    /// <summary>
    /// Set only through the constructor.
    /// </summary>
    private IEnumerable<IAnimation> _playingAnimations;

    public IEnumerable<IAnimation> PlayingAnimations
    {
        get => _playingAnimations;
        private set => _playingAnimations = value;
    }

    public ProgressingEventArgs(IEnumerable<IAnimation> animations)
    {
        PlayingAnimations = animations;
    }
}
