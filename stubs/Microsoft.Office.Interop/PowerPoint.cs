// Stand-in for the PowerPoint interop (Microsoft.Office.Interop.PowerPoint), with PowerPointHost.cs: the
// declarations that Sytazo.Office and Sytazo.EasiNote.Office call. PowerPoint is a host that cannot be had here.
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Interop declarations holding only the members this code uses. The GUIDs and DispIds
    /// must equal those of the PowerPoint type library, or calls bind to the wrong member.
    /// </summary>
    [Guid("914934F3-5A91-11CF-8700-00AA0060263B")]
    [ComImport]
    public interface CustomLayout
    {
        /// <summary>
        /// Shapes, Index and Design are what the layout cache in PowerPointInfo reads.
        /// </summary>
        [DispId(2003)]
        Shapes Shapes { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2003)] get; }
        [DispId(2016)]
        int Index { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2016)] get; }
        Design Design { get; }
    }

    [Guid("91493489-5A91-11CF-8700-00AA0060263B")]
    [ComImport]
    public interface LinkFormat
    {
        [DispId(2003)]
        string SourceFullName { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2003)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2003)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }
    }

    [Guid("91493466-5A91-11CF-8700-00AA0060263B")]
    [ComImport]
    public interface PageSetup
    {
        /// <summary>
        /// Sizes are floats in points, and PowerPointInfo widens them to double.
        /// </summary>
        [DispId(2004)]
        float SlideHeight { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2004)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2004)] [param: In] set; }
        [DispId(2005)]
        float SlideWidth { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2005)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2005)] [param: In] set; }
    }

    [Guid("9C5B7379-CE75-4980-8E9B-D0E957AF4A41")]
    public enum PpExportMode
    {
        ppRelativeToSlide = 1,
        ppClipRelativeToSlide = 2,
        ppScaleToFit = 3,
        ppScaleXY = 4
    }

    [Guid("8E3D8175-9840-4F3D-9558-ADBCF2339E94")]
    public enum PpShapeFormat
    {
        /// <summary>
        /// Values start at 0 in declaration order. Reordering would change the numbers passed to
        /// Export.
        /// </summary>
        ppShapeFormatGIF,
        ppShapeFormatJPG,
        ppShapeFormatPNG,
        ppShapeFormatBMP,
        ppShapeFormatWMF,
        ppShapeFormatEMF
    }

    [ComImport]
    [Guid("91493462-5A91-11CF-8700-00AA0060263B")]
    [DefaultMember("Item")]
    public interface Presentations : Collection
    {
        /// <summary>
        /// WithWindow defaults to msoTrue here, so PowerPointInfo passes all three flags explicitly
        /// to open without a window.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2005)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Presentation Open([In] [MarshalAs(UnmanagedType.BStr)] string FileName, [In] MsoTriState ReadOnly = MsoTriState.msoFalse, [In] MsoTriState Untitled = MsoTriState.msoFalse,
            [In] MsoTriState WithWindow = MsoTriState.msoTrue);
    }

    /// <summary>
    /// Top, Left, Width and Height are floats in points. ShapePropertyFormat multiplies them by its
    /// scales.
    /// </summary>
    [ComImport]
    [Guid("91493479-5A91-11CF-8700-00AA0060263B")]
    public interface Shape
    {
        [DispId(109)]
        float Height { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(109)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(109)] [param: In] set; }
        [DispId(111)]
        float Left { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(111)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(111)] [param: In] set; }
        [DispId(121)]
        TextFrame TextFrame { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(121)] get; }
        [DispId(123)]
        float Top { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(123)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(123)] [param: In] set; }
        [DispId(124)]
        MsoShapeType Type { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(124)] get; }
        [DispId(128)]
        float Width { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(128)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(128)] [param: In] set; }
        [DispId(2004)]
        LinkFormat LinkFormat { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2004)] get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2010)]
        void Copy();

        [DispId(2014)]
        MsoTriState HasTextFrame { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2014)] get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2018)]
        void Export([In] [MarshalAs(UnmanagedType.BStr)] string PathName, [In] PpShapeFormat Filter, [In] int ScaleWidth = 0, [In] int ScaleHeight = 0, [In] PpExportMode ExportMode = PpExportMode.ppRelativeToSlide);
    }

    [ComImport]
    [DefaultMember("Item")]
    [Guid("91493475-5A91-11CF-8700-00AA0060263B")]
    public interface Shapes : IEnumerable
    {
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM. The custom marshaler wraps the returned IEnumVARIANT as
        /// IEnumerator, which is what lets foreach walk slide.Shapes and CustomLayout.Shapes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1);
    }

    [ComImport]
    [Guid("91493469-5A91-11CF-8700-00AA0060263B")]
    public interface Slides : Collection
    {
        /// <summary>
        /// Read once in the PowerPointInfo constructor and stored as SlideCount.
        /// </summary>
        [DispId(11)]
        new int Count { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(11)] get; }
        /// <summary>
        /// The index is marshaled as a VARIANT, so PowerPoint accepts either a 1-based number or a
        /// slide name.
        /// </summary>
        [DispId(0)]
        Slide this[[In] [MarshalAs(UnmanagedType.Struct)] object Index] { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] get; }
    }
}
