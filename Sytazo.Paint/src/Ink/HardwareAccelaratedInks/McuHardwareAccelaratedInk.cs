/*
 * Implements hardware ink through the static EMR.McuUtil calls. WritingLaunch reads McuInkContext
 * and InkBoardSettings on the slide's dispatcher and sends the anti-aliasing and replenish-line
 * settings to the device. It also hooks application exit to McuUtil.WritingExit and follows the
 * board's ContentScale so the context's scale stays current. WritingStart passes the scaled
 * thickness and the ink color to the device. WritingStop signals the device only after a start,
 * and WritingExit detaches the scale listener.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    public class McuHardwareAccelaratedInk : HardwareAccelaratedInk
    {
        private McuInkContext _mcuInkContext;

        private InkBoardSettings _inkBoardSettings;

        /// <summary>
        /// Set once WritingStart passes the thickness limit, even if the device call then returns
        /// false. It makes WritingStop signal the device only after a start.
        /// </summary>
        private bool _open;

        public override void WritingLaunch()
        {
            _mcuInkContext=GetMcuInkContext();
            _inkBoardSettings = GetInkBoardSettings();
            EMR.McuUtil.Tracer = CurrentSlide.GetSettings<TraceSettings>().Tracer;
            EMR.McuUtil.WritingLineLaunch(_mcuInkContext.IsAntiAliasing, (byte)_mcuInkContext.ReplenishLineEnum,
                _mcuInkContext.ReplenishLinePoint);
           
            // Removing the handler before adding it keeps repeated launches from subscribing
            // twice.
            Application.Current.Exit-=Current_Exit;
            Application.Current.Exit+=Current_Exit;
            
            // The scale is refreshed now, because the value-changed listener below fires only on
            // later changes.
            _mcuInkContext.UpdateContentScaleSize();
            var dpd = 
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
                    Framework.Board.ContentScaleProperty, typeof(Board));
            dpd.RemoveValueChanged(_mcuInkContext.Board, UpdateContentScaleSize);
            dpd.AddValueChanged(_mcuInkContext.Board, UpdateContentScaleSize);
        }

        private void UpdateContentScaleSize(object s, EventArgs e)
        {
            _mcuInkContext.UpdateContentScaleSize();
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            EMR.McuUtil.WritingExit();
        }

        public override bool WritingStart()
        {
            var color = _inkBoardSettings.InkColor;
            // For example, thickness 4, scale 2 and content scale 1.5 give 12, which starts the
            // device. Thickness 5, scale 4 and content scale 2 give 40, which is over 30, so the
            // method returns false and the device stays idle.
            var thickness = _inkBoardSettings.InkThickness*_inkBoardSettings.InkScale*_mcuInkContext.ContentScaleSize;
            if (thickness > 30)
            {
                return false;
            }
            _open = true;
            return EMR.McuUtil.WritingStart((float)thickness, color);
        }

        public override void WritingStop()
        {
            if (!_open)
            {
                return;
            }
            _open = false;
            // The context's WearTime is handed to the device on every stop.
            EMR.McuUtil.WritingStop(_mcuInkContext.WearTime);
        }

        /// <summary>
        /// Only the listener is removed here. The device's own exit call runs on application exit.
        /// </summary>
        public override void WritingExit()
        {  
            var dpd = 
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
                    Framework.Board.ContentScaleProperty, typeof(Board));
            dpd.RemoveValueChanged(_mcuInkContext.Board, UpdateContentScaleSize);
        }

        private InkBoardSettings GetInkBoardSettings()
        {
            var inkBoardSettings = new InkBoardSettings();
            // Dispatcher.Invoke runs the lambda synchronously on the slide's thread, so the
            // variable holds the fetched setting before it is returned.
            CurrentSlide.Dispatcher.Invoke(() => inkBoardSettings = this.GetSetting<InkBoardSettings>());
            return inkBoardSettings;
        }

        private McuInkContext GetMcuInkContext()
        {
            var mcuInkContext = new McuInkContext();
            CurrentSlide.Dispatcher.Invoke(()=>mcuInkContext=this.GetSetting<McuInkContext>());

            return mcuInkContext;
        }
    }
}
