/*
 * Opens a presentation through PowerPoint COM automation and exposes its page size, slide count,
 * the running PowerPoint's version, and per-slide shapes and backgrounds. The constructor starts
 * an Application, opens the file read-write without a window, and reads size and count once. Every
 * later member reads the live Presentation, so Close belongs after them. GetSlideShapes merges a
 * slide's own shapes with its layout's non-placeholder shapes, which are cached per layout so
 * slides sharing a layout enumerate it only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using Sytazo.Office.OfficeShow.Mode;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Color = System.Drawing.Color;
using ColorTranslator = System.Drawing.ColorTranslator;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

namespace Sytazo.EasiNote.Office.PowerPointAnalyser
{
    /// <summary>
    /// ppt信息类   
    /// </summary>
    public class PowerPointInfo
    {
        private readonly Presentation _presentation;
        //缓存母板shape，减少去获取，因为存在会提升响应速度
        private readonly Dictionary<int, List<Shape>> _materDictionary = new Dictionary<int, List<Shape>>();
        public string FileName { get; private set; }
        /// <summary>
        /// 幻灯片高度
        /// </summary>
        public double SlideHeight { get; private set; }
        /// <summary>
        /// 幻灯片宽度
        /// </summary>
        public double SlideWidth { get; private set; }
        /// <summary>
        /// ppt版本
        /// </summary>
        public PowerPointVersion? PptVersion { get; private set; }

        /// <summary>
        /// ppt 页数
        /// </summary>
        public int SlideCount { get; private set; }
        /// <summary>
        /// The File.Exists check only gives an early FileNotFoundException; any later open failure
        /// comes from the COM call.
        /// </summary>
        public PowerPointInfo(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException(fileName);
            FileName = fileName;
            Application pptApp = new Application();
            // The three flags are ReadOnly, Untitled and WithWindow, all false.
            _presentation = pptApp.Presentations.Open(fileName, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
            // Describes the installed PowerPoint's Version string, not the format of the file
            // being opened.
            PptVersion = GetPowerPointVersion(pptApp.Version);
            SlideWidth = _presentation.PageSetup.SlideWidth;
            SlideHeight = _presentation.PageSetup.SlideHeight;
            SlideCount = _presentation.Slides.Count;
        }

        /// <summary>
        /// The checks are sequential rather than else-if, so a later match wins; a string with none
        /// of these substrings gives null. E.g. 15.0 gives Ppt2013 and 16.0 gives null.
        /// </summary>
        private PowerPointVersion? GetPowerPointVersion(string version)
        {
            PowerPointVersion? result = null;
            if (version.Contains("12"))
            {
                result = PowerPointVersion.Ppt2007;
            }
            if (version.Contains("14"))
            {
                result = PowerPointVersion.Ppt2010;
            }
            if (version.Contains("15"))
            {
                result = PowerPointVersion.Ppt2013;
            }
            return result;
        }
        /// <summary>
        /// 关闭ppt
        /// </summary>
        public void Close()
        {
            _presentation.Close();
        }

        /// <summary>
        /// 获取某一页的所有shape
        /// </summary>
        /// <param name="slideIndex"></param>
        /// <returns></returns>
        public IList<Shape> GetSlideShapes(int slideIndex)
        {
            // PowerPoint collections are 1-based, so slideIndex runs from 1 to SlideCount.
            var slide = _presentation.Slides[slideIndex];
            return GetSlideShapes(slide);
        }
        /// <summary>
        /// 获取某一页所有shape
        /// </summary>
        /// <param name="slide"></param>
        /// <returns></returns>
        public IList<Shape> GetSlideShapes(Slide slide)
        {
            // Slide shapes come first and layout shapes after; each call builds a new list.
            var shapes = GetContentShapes(slide);
            shapes.AddRange(GetCustomLayoutShapesBySlide(slide));
            return shapes;
        }
        /// <summary>
        /// 获取页面内容shape
        /// </summary>
        /// <param name="slide"></param>
        /// <returns></returns>
        private List<Shape> GetContentShapes(Slide slide)
        {
            var shapes = new List<Shape>();
            foreach (Shape shape in slide.Shapes)
            {
                shapes.Add(shape);
            }
            return shapes;
        }
        /// <summary>
        /// 获获取页面母版
        /// </summary>
        /// <param name="slide"></param>
        /// <returns></returns>
        private List<Shape> GetCustomLayoutShapesBySlide(Slide slide)
        {
            // Layout shapes are cached per layout position counted across all masters. Only copies
            // reach callers through AddRange, so the cached list itself is never handed out.
            int customLayoutIndex = slide.CustomLayout.Index;
            // Turns the layout's index within its master into a running position across all
            // designs: if design 1 has 11 layouts, layout 3 of design 2 gets key 14.
            int designIndex = slide.CustomLayout.Design.Index;
            for (int i = 1; i < designIndex; i++)
                customLayoutIndex += _presentation.Designs[i].SlideMaster.CustomLayouts.Count;
            //存储母版
            if (!_materDictionary.ContainsKey(customLayoutIndex))
            {
                var shapes = new List<Shape>();
                foreach (Shape shape in slide.CustomLayout.Shapes)
                {
                    //过虑母版中占位符元素
                    if (shape.Type != Microsoft.Office.Core.MsoShapeType.msoPlaceholder)
                    {
                        shapes.Add(shape);
                    }
                }
                // The cache is never cleared, so shapes added to a layout after its first lookup
                // are not picked up.
                _materDictionary[customLayoutIndex] = shapes;
            }
            return _materDictionary[customLayoutIndex];
        }
        /// <summary>
        /// 获取背景
        /// </summary>
        public Brush GetSlideBackground(int index)
        {
            Slide s = _presentation.Slides[index];
            // Only a solid fill yields a brush; gradient, picture, pattern, texture and mixed
            // fills fall through to null.
            switch (s.Background.Fill.Type)
            {
                case Microsoft.Office.Core.MsoFillType.msoFillSolid:
                    var rgb = s.Background.Fill.ForeColor.RGB;
                    var tran = s.Background.Fill.Transparency;
                    // FromWin32 reads the COM value as 0x00BBGGRR. Transparency from 0 to 1
                    // becomes alpha as (1 - tran) * 255 truncated, e.g. 0.25 gives 191.
                    Color color = ColorTranslator.FromWin32(rgb);
                    return new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte) ((1 - tran) * 255), color.R, color.G, color.B));
                default:
                    break;
            }
            return null;
        }
    }
}
