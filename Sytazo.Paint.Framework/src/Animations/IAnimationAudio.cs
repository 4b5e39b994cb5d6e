/*
 * Pairs a display name with a nullable Uri locating an animation sound.
 */
using Sytazo.Storage;
using System;

namespace Sytazo.Paint.Framework.Animations
{
    /// <summary>
    /// 动画音播放
    /// </summary>
    public interface IAnimationAudio
    {
        string Name { get; set; }
        Uri? Source { get; set; }
    }
}
