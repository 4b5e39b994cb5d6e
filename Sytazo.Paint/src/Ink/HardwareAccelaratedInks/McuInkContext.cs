/*
 * Holds settings for MCU ink: anti-aliasing, the replenish-line mode and point value, the wear
 * time passed on stop, and a content scale normalized to the monitor's pixel width.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Sytazo.Windows;
using DependencyPropertyDescriptor = System.ComponentModel.DependencyPropertyDescriptor;

namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    public class McuInkContext : HardwareAccelaratedContext
    {

        /// <summary>
        /// Stays -1 until UpdateContentScaleSize first runs.
        /// </summary>
        private double _contentScaleSize = -1;

        public bool IsAntiAliasing { get; set; } = false;

        public ReplenishLineEnum ReplenishLineEnum { get; set; }

        public byte ReplenishLinePoint { get; set; } = 20;

        public int WearTime { get; set; } = 60;

        public double ContentScaleSize => _contentScaleSize;
        
        public void UpdateContentScaleSize()
        {
            _contentScaleSize = Board.ContentScale;
            // Scales to a 1920-pixel-wide monitor. For example, ContentScale 1 on a
            // 3840-pixel-wide monitor gives 0.5, and on a 1920-pixel-wide one it gives 1.
            _contentScaleSize =  _contentScaleSize / Board.GetMonitor().PixelBounds.Width * 1920;
        }

        /// <summary>
        /// 最后一帧的颜色
        /// </summary>
        [Obsolete("此属性仅在Debug下使用",true)]
        public Color Color { get; set; }
    }
}
