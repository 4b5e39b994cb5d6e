/*
 * Starts the function-drawing tool by adding a 1050 by 900 coordinate control near the middle of
 * the current slide. It then switches the board to selection mode and selects the control.
 * NonShared makes MEF build a new instance for each import.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Sytazo.EasiNote.Foundation.Attributes;
using Sytazo.EasiNote.Foundation.Interface;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.Paint;

namespace Sytazo.EasiNote.FunctionDraw
{
    [UtilitiesExport(typeof(FunctionDrawUtilies),Type = UtilitiesType.Painting)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FunctionDrawUtilies:UtilitiesBase
    {
        private readonly Random _ran = new Random();
        private const double Width = 1050;
        private const double Height = 900;
        private const double WindowPositionOffset = 15;
        protected override void OnStartUp()
        {
            MathCoordinateControl control = new MathCoordinateControl();
            control.Width = Width;
            control.Height = Height;
            //放置在中央
            var slide = ServiceManager.BoardService.CurrentSlide;
            var center = new Point(slide.Width/2, slide.Height/2);
            // Random.Next excludes its upper bound, so the offset is 1 to 299 horizontally and 1
            // to 99 vertically. Example: a 1920 by 1080 slide puts the left edge at 435 plus that
            // offset.
            control.Location = new Point(center.X - Width / 2 + _ran.Next(1, 300),
                                         center.Y - Height/2 + _ran.Next(1, 100));
            ServiceManager.BoardService.AddElementSmartly(control);
            ServiceManager.BoardService.CurrentMode = Modes.Selector;  //切换至选择模式
            //选中该元素
            ServiceManager.BoardService.SelectElements(new[]{control});
        }
    }
}
