/*
 * Reads a picture's crop-to-shape settings from its saved style and turns them into WPF path
 * geometries for any display size. CreateSettingInstance is the entry point. It finds the first
 * PictureCroppingWithShapeSaveInfo extension, runs the compatibility cleanup on its shape paths
 * and stores them with the picture's width and height at load time. Each Get…Geometry method pairs
 * that stored size with a requested size in a PictureCropToShapeSizeInfo and passes it to
 * PictureCropToShapeInfoParser, returning null when the parser fails.
 * ToPictureCroppingWithShapeSaveInfo goes the other way and builds save data rescaled to a given
 * size.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Brush = System.Windows.Media.Brush;
using Geometry = Sytazo.Storage.Standard.Geometry;
using Size = System.Windows.Size;
using ShapePathCollection = System.Collections.Generic.IReadOnlyList<Sytazo.Paint.Features.Storage.SaveInfo.ShapePathSaveInfo>;

namespace Sytazo.Paint.Features.Elements.Images;

internal class PictureCropToShapeInfo
{
    /// <summary>
    /// Taken from the save info's Width and Height when the instance is created; every geometry
    /// call scales from this size.
    /// </summary>
    private readonly Size _sourcePictureSize;
    private readonly ShapePathCollection _shapePathSaveInfos;
    /// <summary>
    /// Used together with the shape paths to decide whether the custom-geometry branch applies.
    /// </summary>
    private readonly Geometry _geometry;
    private Brush _foreground;
    private double _thickness;
    private LineType _lineType;

    private PictureCropToShapeInfo(Geometry geometry,
        ShapePathCollection shapePathSaveInfos, Size initialSize)
    {
        _geometry = geometry;
        _sourcePictureSize = initialSize;
        _shapePathSaveInfos = shapePathSaveInfos;
    }

    /// <summary>
    /// Returns false with a null out value when Style is null, when it has no
    /// PictureCroppingWithShapeSaveInfo extension, or when that extension is null.
    /// </summary>
    public static bool CreateSettingInstance(PictureSaveInfo saveInfo, out PictureCropToShapeInfo cropToShapeInfo)
    {
        PictureCroppingWithShapeSaveInfo cropWithShapeSaveInfo =
            saveInfo.Style?.Extensions.OfType<PictureCroppingWithShapeSaveInfo>().FirstOrDefault();
        if (cropWithShapeSaveInfo == null)
        {
            cropToShapeInfo = null;
            return false;
        }

        Size size = new Size(saveInfo.Width, saveInfo.Height);
        // A null ShapePaths becomes an empty list. ToList copies only the list, not its items, so
        // the cleanup below also changes the objects held in the extension's ShapePaths.
        List<ShapePathSaveInfo> shapePathSaveInfos = cropWithShapeSaveInfo.ShapePaths?.ToList() ??
                                                     new List<ShapePathSaveInfo>();
        // Reads Geometry.GeometryType, so the extension's Geometry must be non-null by this point.
        PictureCropToShapeInfoCompatibility.CleanUpWrongWidthAndHeight(cropWithShapeSaveInfo.Geometry, shapePathSaveInfos);

        cropToShapeInfo = new PictureCropToShapeInfo(cropWithShapeSaveInfo.Geometry, shapePathSaveInfos, size)
        {
            LineType = cropWithShapeSaveInfo.LineType,
            Thickness = cropWithShapeSaveInfo.Thickness
        };
        // When the extension has no foreground, Foreground stays null, and ToLineRahmenInfo later
        // turns that into red.
        if (cropWithShapeSaveInfo.Foreground != null)
            cropToShapeInfo.Foreground = (Brush)cropWithShapeSaveInfo.Foreground;

        return true;
    }

    public Brush Foreground
    {
        get => _foreground;
        set => _foreground = value;
    }

    public double Thickness
    {
        get => _thickness;
        set => _thickness = value;
    }

    public LineType LineType
    {
        get => _lineType;
        set => _lineType = value;
    }

    /// <summary>
    /// A null pictureSize means source and target sizes are equal, so no rescaling takes place.
    /// When custom geometry is used, both clip and stroke come from the same custom geometry.
    /// </summary>
    public PathGeometry GetClipGeometry(Size? pictureSize)
    {
        PictureCropToShapeSizeInfo sizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourcePictureSize);
        if (PictureCropToShapeInfoParser.IsCustomGeometryUsed(_geometry, _shapePathSaveInfos))
        {
            if (!PictureCropToShapeInfoParser.TryGetCustomGeometry(_geometry, sizeInfo, out PathGeometry customGeometry))
                return null;
            
            return customGeometry;
        }

        if (!PictureCropToShapeInfoParser.TryGetClipGeometry(_shapePathSaveInfos, sizeInfo, out PathGeometry clipGeometry))
            return null;

        return clipGeometry;
    }

    public PathGeometry GetStrokeGeometry(Size? pictureSize)
    {
        PictureCropToShapeSizeInfo sizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourcePictureSize);
        if (PictureCropToShapeInfoParser.IsCustomGeometryUsed(_geometry, _shapePathSaveInfos))
        {
            if (!PictureCropToShapeInfoParser.TryGetCustomGeometry(_geometry, sizeInfo, out PathGeometry customGeometry))
                return null;
            
            return customGeometry;
        }

        if (!PictureCropToShapeInfoParser.TryGetStrokeGeometry(_shapePathSaveInfos, sizeInfo, out PathGeometry strokeGeometry))
            return null;

        return strokeGeometry;
    }

    /// <summary>
    /// Unlike clip and stroke, the darken and lighten variants always use the shape paths and never
    /// check for custom geometry.
    /// </summary>
    public PathGeometry GetDarkenGeometry(Size? pictureSize)
    {
        PictureCropToShapeSizeInfo sizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourcePictureSize);
        if (!PictureCropToShapeInfoParser.TryGetDarkenGeometry(_shapePathSaveInfos, sizeInfo, out PathGeometry darkenGeometry))
            return null;

        return darkenGeometry;
    }

    public PathGeometry GetDarkenLessGeometry(Size? pictureSize)
    {
        PictureCropToShapeSizeInfo sizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourcePictureSize);
        if (!PictureCropToShapeInfoParser.TryGetDarkenLessGeometry(_shapePathSaveInfos, sizeInfo, out PathGeometry darkenGeometry))
            return null;

        return darkenGeometry;
    }

    public PathGeometry GetLightenGeometry(Size? pictureSize)
    {
        PictureCropToShapeSizeInfo sizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourcePictureSize);
        if (!PictureCropToShapeInfoParser.TryGetLightenGeometry(_shapePathSaveInfos, sizeInfo, out PathGeometry lightenGeometry))
            return null;

        return lightenGeometry;
    }

    public PathGeometry GetLightenLessGeometry(Size? pictureSize)
    {
        PictureCropToShapeSizeInfo sizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourcePictureSize);
        if (!PictureCropToShapeInfoParser.TryGetLightenLessGeometry(_shapePathSaveInfos, sizeInfo, out PathGeometry lightenGeometry))
            return null;

        return lightenGeometry;
    }

    /// <summary>
    /// Shape paths and, when used, the custom geometry are rescaled from the load-time size to
    /// pictureSize. Otherwise the stored _geometry is written back unchanged.
    /// </summary>
    public PictureCroppingWithShapeSaveInfo ToPictureCroppingWithShapeSaveInfo(Size pictureSize)
    {
        PictureCropToShapeSizeInfo sizeInfo = GetCropToShapeSizeInfo(pictureSize);
        IList<ShapePathSaveInfo> shapePaths = PictureCropToShapeInfoParser.GetShapePaths(_shapePathSaveInfos, sizeInfo);

        Geometry geometry = _geometry;
        if (PictureCropToShapeInfoParser.IsCustomGeometryUsed(_geometry, _shapePathSaveInfos))
        {
            geometry = PictureCropToShapeInfoParser.GetCustomGeometry(_geometry, sizeInfo);
        }

        return new PictureCroppingWithShapeSaveInfo
        {
            ShapePaths = shapePaths,
            Foreground = (Sytazo.Storage.Standard.Brush)Foreground,
            Thickness = Thickness,
            Geometry = geometry,
            LineType = LineType
        };
    }

    /// <summary>
    /// The source is always the load-time size, so repeated calls with different sizes never
    /// compound their scaling.
    /// </summary>
    private PictureCropToShapeSizeInfo GetCropToShapeSizeInfo(Size pictureSize)
    {
        return new PictureCropToShapeSizeInfo(_sourcePictureSize, pictureSize);
    }
}
