// Stand-in for the Office core interop (office.dll, Microsoft.Office.Core): the enums that Sytazo.Office and Sytazo.EasiNote.Office use.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Copies of Office enums; every numeric value matches the real interop types.
    /// </summary>
    public enum MsoFillType
    {
        msoFillMixed = -2,
        msoFillSolid = 1,
        msoFillPatterned = 2,
        msoFillGradient = 3,
        msoFillTextured = 4,
        msoFillBackground = 5,
        msoFillPicture = 6
    }

    public enum MsoShapeType
    {
        msoShapeTypeMixed = -2,
        msoAutoShape = 1,
        msoCallout = 2,
        msoChart = 3,
        msoComment = 4,
        msoFreeform = 5,
        msoGroup = 6,
        msoEmbeddedOLEObject = 7,
        msoFormControl = 8,
        msoLine = 9,
        msoLinkedOLEObject = 10,
        msoLinkedPicture = 11,
        msoOLEControlObject = 12,
        msoPicture = 13,
        /// <summary>
        /// GetCustomLayoutShapesBySlide drops layout shapes of this type.
        /// </summary>
        msoPlaceholder = 14,
        msoTextEffect = 15,
        msoMedia = 16,
        msoTextBox = 17,
        msoScriptAnchor = 18,
        msoTable = 19,
        msoCanvas = 20,
        msoDiagram = 21,
        msoInk = 22,
        msoInkComment = 23,
        msoSmartArt = 24,
        msoSlicer = 25,
        msoWebVideo = 26
    }

    public enum MsoTriState
    {
        /// <summary>
        /// msoTrue is -1, the COM VARIANT_BOOL true, not 1.
        /// </summary>
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateToggle = -3,
        msoTriStateMixed = -2
    }

    /// <summary>
    /// Holds only the command that Sytazo.Office sends.
    /// </summary>
    public enum MsoZOrderCmd
    {
        msoBringToFront
    }
}
