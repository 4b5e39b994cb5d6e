/*
 * Holds the process-wide IMediaProxy from which Animation.PlayAudio takes audio adapters. If no
 * proxy has been set, a MediaProxy is created on first request.
 */
using System;
using Sytazo.Paint.Media;
using Sytazo.ComponentModel;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    public static class AnimationMediaPlayerManager
    {
        private static IMediaProxy defaultMediaProxy;

        public static IMediaProxy GetDefualtMediaProxy()
        {
            if(defaultMediaProxy == null)
            {
                defaultMediaProxy = new MediaProxy();
            }
            return defaultMediaProxy;
        }

        internal static void SetDefualtMediaProxy(IMediaProxy mediaProxy)
        {
            // A second set throws only when DebuggingProperties.IsDebug is true; otherwise the
            // proxy is replaced. A proxy created lazily by GetDefualtMediaProxy counts as already
            // set, and null is rejected in every case.
            if (defaultMediaProxy != null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException("已设置过默认的 MediaProxy 禁止重复设置");
                }
            }

            defaultMediaProxy = mediaProxy ?? throw new ArgumentNullException(nameof(mediaProxy));
        }
    }
}
