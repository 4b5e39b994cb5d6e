using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Features.Storage.SaveInfo;
using CustomGeometry = Sytazo.Storage.Standard.CustomGeometry;
using Geometry = Sytazo.Storage.Standard.Geometry;
using Point = System.Windows.Point;
using ShapePathCollection = System.Collections.Generic.IReadOnlyList<Sytazo.Paint.Features.Storage.SaveInfo.ShapePathSaveInfo>;
using Size = System.Windows.Size;

namespace Sytazo.Paint.Features.Elements.Images;

/// <summary>
/// Turns the saved shape of a crop into geometry at a picture size. A path is drawn in its own
/// frame when it carries a width and height, else in the source picture size; either way it is
/// scaled to the target size.
/// </summary>
internal static class PictureCropToShapeInfoParser
{
    /// <summary>
    /// A custom geometry with path data stands for the whole shape, in place of the shape paths.
    /// </summary>
    public static bool IsCustomGeometryUsed(Geometry geometry, ShapePathCollection shapePaths)
        => geometry is CustomGeometry { Path.Value: { Length: > 0 } };

    public static bool TryGetCustomGeometry(Geometry geometry, PictureCropToShapeSizeInfo sizeInfo, out PathGeometry result)
    {
        result = geometry is CustomGeometry custom
            ? Scale(custom.Path?.Value, sizeInfo.SourceSize, sizeInfo.TargetSize)
            : null;
        return result != null;
    }

    public static Geometry GetCustomGeometry(Geometry geometry, PictureCropToShapeSizeInfo sizeInfo)
    {
        if (!TryGetCustomGeometry(geometry, sizeInfo, out var scaled))
        {
            return geometry;
        }

        return new CustomGeometry
        {
            GeometryType = geometry.GeometryType,
            Path = new Sytazo.Storage.Standard.Path { Value = ToPathData(scaled) },
        };
    }

    /// <summary>
    /// The area the picture is cut to: every filled path.
    /// </summary>
    public static bool TryGetClipGeometry(ShapePathCollection shapePaths, PictureCropToShapeSizeInfo sizeInfo, out PathGeometry result)
        => TryCombine(shapePaths, p => p.IsFilled && p.FillMode != FillMode.None, sizeInfo, out result);

    /// <summary>
    /// The outline drawn around the cut: every stroked path.
    /// </summary>
    public static bool TryGetStrokeGeometry(ShapePathCollection shapePaths, PictureCropToShapeSizeInfo sizeInfo, out PathGeometry result)
        => TryCombine(shapePaths, p => p.IsStroke, sizeInfo, out result);

    public static bool TryGetDarkenGeometry(ShapePathCollection shapePaths, PictureCropToShapeSizeInfo sizeInfo, out PathGeometry result)
        => TryCombine(shapePaths, p => p.FillMode == FillMode.Darken, sizeInfo, out result);

    public static bool TryGetDarkenLessGeometry(ShapePathCollection shapePaths, PictureCropToShapeSizeInfo sizeInfo, out PathGeometry result)
        => TryCombine(shapePaths, p => p.FillMode == FillMode.DarkenLess, sizeInfo, out result);

    public static bool TryGetLightenGeometry(ShapePathCollection shapePaths, PictureCropToShapeSizeInfo sizeInfo, out PathGeometry result)
        => TryCombine(shapePaths, p => p.FillMode == FillMode.Lighten, sizeInfo, out result);

    public static bool TryGetLightenLessGeometry(ShapePathCollection shapePaths, PictureCropToShapeSizeInfo sizeInfo, out PathGeometry result)
        => TryCombine(shapePaths, p => p.FillMode == FillMode.LightenLess, sizeInfo, out result);

    /// <summary>
    /// Paths in their own frame are kept as they are; the others are rescaled to the target size,
    /// so that they load again with the target size as source.
    /// </summary>
    public static IList<ShapePathSaveInfo> GetShapePaths(ShapePathCollection shapePaths, PictureCropToShapeSizeInfo sizeInfo)
    {
        return shapePaths.Select(p => p.Width.HasValue && p.Height.HasValue
            ? p
            : new ShapePathSaveInfo
            {
                Path = Scale(p.Path, sizeInfo.SourceSize, sizeInfo.TargetSize) is { } scaled ? ToPathData(scaled) : p.Path,
                FillMode = p.FillMode,
                IsFilled = p.IsFilled,
                IsStroke = p.IsStroke,
                IsExtrusionOk = p.IsExtrusionOk,
            }).ToList();
    }

    private static bool TryCombine(ShapePathCollection shapePaths, Func<ShapePathSaveInfo, bool> predicate,
        PictureCropToShapeSizeInfo sizeInfo, out PathGeometry result)
    {
        result = null;
        foreach (var shapePath in shapePaths.Where(predicate))
        {
            var frame = shapePath.Width.HasValue && shapePath.Height.HasValue
                ? new Size(shapePath.Width.Value, shapePath.Height.Value)
                : sizeInfo.SourceSize;
            var geometry = Scale(shapePath.Path, frame, sizeInfo.TargetSize);
            if (geometry == null)
            {
                continue;
            }

            result ??= new PathGeometry { FillRule = geometry.FillRule };
            foreach (var figure in geometry.Figures)
            {
                result.Figures.Add(figure.Clone());
            }
        }

        return result != null;
    }

    /// <summary>
    /// Null for missing path data or an empty frame.
    /// </summary>
    private static PathGeometry Scale(string pathData, Size from, Size to)
    {
        if (string.IsNullOrWhiteSpace(pathData) || from.Width <= 0 || from.Height <= 0)
        {
            return null;
        }

        var parsed = new FreeShapeRenderer();
        MiniLanguageParser.Visit(pathData, parsed);
        var scaled = new FreeShapeRenderer();
        PathGeometryEnumerator.Visit(parsed.PathGeometry,
            new GeometryScalingVisitorDecorator(scaled, to.Width / from.Width, to.Height / from.Height, new Point()));
        scaled.PathGeometry.FillRule = parsed.PathGeometry.FillRule;
        return scaled.PathGeometry;
    }

    private static string ToPathData(PathGeometry geometry)
    {
        var renderer = new FreeShapeRenderer();
        PathGeometryEnumerator.Visit(geometry, renderer);
        return renderer.GetPathData();
    }
}
