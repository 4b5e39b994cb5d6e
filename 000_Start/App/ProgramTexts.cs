using System.Collections.Generic;
using System.Globalization;
using Sytazo.Windows.Localization;

namespace Sytazo.Start
{
    /// <summary>
    /// The program's texts that the parts look up through Lang and that no part's own source holds: the utilities'
    /// names on the toolbar (their class names), then the keys by part. Chinese, as the program's other texts, under
    /// the invariant language, so that any interface language finds them (as 008's table menu does).
    /// </summary>
    internal static class ProgramTexts
    {
        public static DictionaryLanguageSource Source { get; } = new DictionaryLanguageSource
        {
            [CultureInfo.InvariantCulture] = new Dictionary<string, string>
            {
                // The utilities (Foundation's ToolContainerService).
                ["FunctionDrawUtilies"] = "函数绘图",
                ["OfficeUtilities"] = "打开 Office 文档",
                // 000_Start/GurnetUI, 017: message buttons.
                ["Lang.Ok"] = "确定",
                ["Lang.Cancel"] = "取消",
                ["Lang.Windows.OK"] = "确定",
                ["Lang.Windows.Yes"] = "是",
                ["Lang.Windows.No"] = "否",
                ["Lang.Windows.Cancel"] = "取消",
                ["Lang.AutomationUI.ContentDialog"] = "对话框",
                // 014: the shape being drawn.
                ["Lang.Shapes.Angle"] = "角度",
                ["Lang.Shapes.Length"] = "长度",
                // 017: the file explorer.
                ["Lang.EasiExplorer.Name"] = "名称",
                ["Lang.EasiExplorer.Size"] = "大小",
                ["Lang.EasiExplorer.DateTime"] = "修改日期",
                ["Lang.EasiExplorer.GroupName.MyFile"] = "我的文件",
                ["Lang.EasiExplorer.GroupName.SystemFolder"] = "系统文件夹",
                ["Lang.EasiExplorer.GroupName.LocalFile"] = "本地磁盘",
                ["Lang.EasiExplorer.GroupName.Usb"] = "U 盘",
                ["Lang.EasiExplorer.Media"] = "媒体",
                ["Lang.EasiExplorer.Image"] = "图片",
                ["Lang.EasiExplorer.Audio"] = "音频",
                ["Lang.EasiExplorer.Video"] = "视频",
                ["Lang.EasiExplorer.AudioVideo"] = "音视频",
                ["Lang.EasiExplorer.Enb"] = "文件文档",
                ["Lang.EasiExplorer.Ppt"] = "PowerPoint",
                ["Lang.EasiExplorer.Doc"] = "Word",
                ["Lang.EasiExplorer.Pdf"] = "PDF",
                ["Lang.EasiExplorer.Xls"] = "Excel",
                ["Lang.EasiExplorer.EditingAll"] = "全部",
                ["Lang.EasiExplorer.DisplayAll"] = "全部",
                ["Lang.EasiExplorer.EditingFile"] = "文档",
                ["Lang.EasiExplorer.DisplayFile"] = "图片和音视频",
                ["Lang.EasiExplorer.InnerBoardFile"] = "全部",
                // 020, 021: Office documents.
                ["Lang.File.WaitForClosingFile"] = "正在关闭文件，请稍候……",
                ["OpenFileErrorTitle"] = "打开文件失败",
                ["OpenOfficeFileError"] = "未检测到 Microsoft Office，无法打开 Office 文件。",
                ["OpenOfficeFileErrorWithWPS"] = "无法打开 Office 文件：请使用 Microsoft Office 2007 或更高版本（不支持 WPS）。",
                ["Import.PowerPointAsPictureFailed"] = "PowerPoint 文件打开失败。",
                ["ImportOfficeFileWarn"] = "文件内容与 {0} 文档不符，无法打开。",
                ["ImportOfficeUnknownError"] = "打开 {0} 文件时发生未知错误。",
                ["ImportXlsError"] = "{0} 文件过大，内存不足，无法打开。",
                ["InitThumbnailFailed"] = "无法生成 {0} 文件的缩略图，文件未能打开。",
                ["Warn_Title"] = "提示",
                ["FileImporting"] = "正在导入文件，请稍候……",
                ["Lang.Office.SupportPPTOnly"] = "仅支持导入 .ppt 和 .pptx 文件。",
                ["Lang.File.ImportError"] = "以上媒体文件不存在，未能导入。",
                ["Lang.File.ImportErrorTitle"] = "导入提示",
                ["Lang.File.WarnTitle"] = "提示",
                ["MediaPlayingProblem"] = "媒体文件播放失败。",
                ["MediaPlayUnknownProblem"] = "加载媒体文件时发生未知问题，请尝试重新打开。",
                // 027: function plotting.
                ["MathematicalFormulaEditorTitle"] = "数学公式编辑器",
                ["Lang.FunctionDraw.ExpressError"] = "函数表达式有误，请重新输入。",
                ["Lang.FunctionDraw.IsNotNumber"] = "请输入数字。",
                ["Lang.IntervalValueValidationRule.InputError"] = "请输入大于 0 且不大于 200 的数值。",
            }
        };
    }
}
