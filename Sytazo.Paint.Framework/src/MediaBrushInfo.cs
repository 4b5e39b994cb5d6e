/*
 * Wraps a WPF Brush as a slide background and rejects null. Solid-colour and linear-gradient
 * brushes convert to it implicitly, so either can be passed wherever a MediaBrushInfo is expected.
 */
using System;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 媒体刷背景信息。
    /// </summary>
    public sealed class MediaBrushInfo : ISlideBackgroundInfo
    {        
        /// <summary>
        /// 媒体笔刷。
        /// </summary>
        private readonly Brush mediaBrush;

        public MediaBrushInfo(Brush mediaBrush)
        {
            this.mediaBrush = mediaBrush ?? throw new ArgumentNullException(nameof(mediaBrush));
        }

        public Brush Brush
        {
            get { return this.mediaBrush; }
        }

        /// <summary>
        /// A null brush converted here reaches the constructor and throws ArgumentNullException
        /// there.
        /// </summary>
        public static implicit operator MediaBrushInfo(SolidColorBrush solidColorBrush)
        {
            return new MediaBrushInfo(solidColorBrush);
        }

        public static implicit operator MediaBrushInfo(LinearGradientBrush linearGradientBrush)
        {
            return new MediaBrushInfo(linearGradientBrush);
        }
    }
}
