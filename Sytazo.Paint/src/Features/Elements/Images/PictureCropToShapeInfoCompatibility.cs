/*
 * Clears the stored Width and Height on every shape path of a saved crop shape, unless the
 * geometry type is in a fixed list of exempt names. The changes are made in place on the items of
 * the list passed in.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Elements.Images;

/// <summary>
/// 处理旧版本图元数据的兼容性
/// </summary>
internal static class PictureCropToShapeInfoCompatibility
{
    /// <summary>
    /// Matched against GeometryType by exact, case-sensitive string equality through
    /// Enumerable.Contains.
    /// </summary>
    private static readonly string[] _minimumWidthHeightGeometries =
    {
        "Custom_PPTX_Cloud",
        "Custom_PPTX_CloudCallout",
        "Custom_PPTX_FlowChartProcess",
        "Custom_PPTX_FlowChartDecision",
        "Custom_PPTX_FlowChartInputOutput",
        "Custom_PPTX_FlowChartPredefinedProcess",
        "Custom_PPTX_FlowChartInternalStorage",
        "Custom_PPTX_FlowChartDocument",
        "Custom_PPTX_FlowChartMultidocument",
        "Custom_PPTX_FlowChartTerminator",
        "Custom_PPTX_FlowChartPreparation",
        "Custom_PPTX_FlowChartManualInput",
        "Custom_PPTX_FlowChartManualOperation",
        "Custom_PPTX_FlowChartOffpageConnector",
        "Custom_PPTX_FlowChartPunchedCard",
        "Custom_PPTX_FlowChartPunchedTape",
        "Custom_PPTX_FlowChartCollate",
        "Custom_PPTX_FlowChartSort",
        "Custom_PPTX_FlowChartExtract",
        "Custom_PPTX_FlowChartMerge",
        "Custom_PPTX_FlowChartOnlineStorage",
        "Custom_PPTX_FlowChartMagneticDisk",
        "Custom_PPTX_FlowChartMagneticDrum",
        "Custom_PPTX_FlowChartDisplay",
        "Custom_PPTX_IrregularSeal1",
        "Custom_PPTX_IrregularSeal2"
    };
    
    /// <summary>
    /// The geometry must be non-null, and an empty list leaves nothing to change. For example,
    /// GeometryType "Custom_PPTX_Cloud" returns at once. Any other value, including one that
    /// differs only in letter case, sets both properties to null on each path.
    /// </summary>
    public static void CleanUpWrongWidthAndHeight(Geometry geometry, IList<ShapePathSaveInfo> shapePathSaveInfos)
    {
        string geometryType = geometry.GeometryType;
        if (_minimumWidthHeightGeometries.Contains(geometryType))
            return;

        // 将其余图元的 Width 与 Height 设置为 null
        foreach (ShapePathSaveInfo shapePathSaveInfo in shapePathSaveInfos)
        {
            shapePathSaveInfo.Width = null;
            shapePathSaveInfo.Height = null;
        }
    }
}
