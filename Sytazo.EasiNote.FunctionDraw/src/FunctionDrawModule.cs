/*
 * Prism MEF module that, on Initialize, registers three buttons on the selector frame's context
 * toolbar, shown when the selection satisfies IsOne<MathCoordinateControl>. The buttons open a
 * math keyboard for the selected control, clear its shapes, and open the coordinate settings
 * dialog near the control. The dependency on SelectorsModule makes Prism initialize that module
 * first, so the default selector toolbar exists before these items are added.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using System;
using System.Linq;
using System.Windows;
using Sytazo.EasiNote.Foundation;
using Sytazo.EasiNote.Foundation.Models;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.EasiNote.Utils;
using Sytazo.Paint;
using Sytazo.Windows;
using Sytazo.Windows.Environments;

namespace Sytazo.EasiNote.FunctionDraw
{
    //选择框模块依赖，确保选择框默认工具栏已经初始化
    [ModuleExport(typeof(FunctionDrawModule), DependsOnModuleNames = new[] { "SelectorsModule" })]
    public class FunctionDrawModule : ModuleBase
    {
        /// <summary>
        /// 窗口偏移量 Y像素
        /// </summary>
        private const double WindowPositionOffset = 15;

        // Created lazily on the first keyboard click and reused afterwards; each click points it
        // at the currently selected control before showing it.
        private MathKeyBoardWindow _mathKeyBoardWindow;

        /// <summary>
        /// 加载后
        /// </summary>
        public override void Initialize()
        {
            //上下文工具栏
            ISelectorFrameService selectorFrameService = ServiceManager.SelectorFrameService;

            selectorFrameService.RegisterSelectorFrameItem(new SelectorFrameBarItem()
            {
                Icon = Utils.Resource.Find("Image.SelectorFrame.Icon.Keyboard"),
                CanCheck = false,
                Predicate = elements => elements.IsOne<MathCoordinateControl>(),
                Click = args =>
                        {
                            // The cast relies on the Predicate above having matched a
                            // MathCoordinateControl.
                            MathCoordinateControl element = (MathCoordinateControl) args.SelectedElements.First();
                            if (_mathKeyBoardWindow == null)
                            {
                                _mathKeyBoardWindow = new MathKeyBoardWindow {Owner = Application.Current.MainWindow};
                            }
                            _mathKeyBoardWindow.CoordinateControl = element;
                            _mathKeyBoardWindow.ShowDialog();
                        }
            });

            selectorFrameService.RegisterSelectorFrameItem(new SelectorFrameBarItem()
            {
                Icon = Utils.Resource.Find("Image.SelectorFrame.Icon.Clear"),
                CanCheck = false,
                Predicate = elements => elements.IsOne<MathCoordinateControl>(),
                Click = args => ((MathCoordinateControl) args.SelectedElements.First()).ClearShapesSmartly()
            });

            selectorFrameService.RegisterSelectorFrameItem(new SelectorFrameBarItem()
            {
                Icon = Utils.Resource.Find("Image.SelectorFrame.Icon.Setting"),
                CanCheck = false,
                Predicate = elements => elements.IsOne<MathCoordinateControl>(),
                Click = args =>
                {
                    // Any exception while building or showing the settings dialog is logged, so
                    // the click then simply does nothing.
                    try
                    {
                        var mathCoordinateControl = (MathCoordinateControl) args.SelectedElements.First();
                        // The control's CenterPoint is turned into screen device pixels, then
                        // scaled by 96/DPI into WPF units. Example: at 144 DPI a screen X of 300
                        // gives 200 units, and the 15-unit offset makes Left 215.
                        var point = mathCoordinateControl.PointToScreen(mathCoordinateControl.CenterPoint);
                        var window = new CoordinateSettingWindow(mathCoordinateControl)
                        {
                            Owner = Application.Current.MainWindow,
                            Left = (point.X * 96d / ScreenHelper.DpiX) + WindowPositionOffset,
                            Top = (point.Y * 96d / ScreenHelper.DpiY) + WindowPositionOffset,
                        };
                        // Shown modally, so this handler blocks until the dialog closes.
                        window.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        Sytazo.IO.Log.Error(ex);
                    }
                }
            });
        }
    }
}
