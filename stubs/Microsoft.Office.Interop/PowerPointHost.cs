// Stand-in for the rest of the PowerPoint interop that Sytazo.Office and Sytazo.EasiNote.Office call (Office is a host that cannot be had
// here). Application stands for a PowerPoint that is not installed: creating it fails the way COM does when the
// class is not registered, so the callers take their own "no Office" paths.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Collection : IEnumerable
    {
        int Count { get; }
    }

    public delegate void EApplication_SlideShowNextSlideEventHandler(SlideShowWindow Wn);

    public class Application
    {
        public Application()
        {
            throw new COMException("PowerPoint is not installed.", unchecked((int)0x80040154));
        }

        public Presentations Presentations { get; }

        public string Version { get; }

        public event EApplication_SlideShowNextSlideEventHandler SlideShowNextSlide;

        public void Quit()
        {
        }
    }

    public interface Presentation
    {
        Application Application { get; }
        Slides Slides { get; }
        PageSetup PageSetup { get; }
        Designs Designs { get; }
        SlideShowWindow SlideShowWindow { get; }
        void Save();
        void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts);
        void Export(string Path, string FilterName, int ScaleWidth, int ScaleHeight);
        void Close();
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsXPS
    }

    public interface Slide
    {
        Shapes Shapes { get; }
        CustomLayout CustomLayout { get; }
        ShapeRange Background { get; }
    }

    public interface Designs
    {
        Design this[int Index] { get; }
    }

    public interface Design
    {
        int Index { get; }
        Master SlideMaster { get; }
    }

    public interface Master
    {
        CustomLayouts CustomLayouts { get; }
    }

    public interface CustomLayouts
    {
        int Count { get; }
    }

    public interface ShapeRange
    {
        FillFormat Fill { get; }
    }

    public interface FillFormat
    {
        MsoFillType Type { get; }
        ColorFormat ForeColor { get; }
        float Transparency { get; }
    }

    public interface ColorFormat
    {
        int RGB { get; }
    }

    public interface TextFrame
    {
        TextRange TextRange { get; }
    }

    public interface TextRange
    {
        int Length { get; }
        TextRange TrimText();
        void Copy();
    }

    public interface SlideShowWindow
    {
        SlideShowView View { get; }
    }

    public interface SlideShowView
    {
        int CurrentShowPosition { get; }
        void Next();
        void Previous();
        void GotoSlide(int Index, MsoTriState ResetSlide);
        void Exit();
    }
}
