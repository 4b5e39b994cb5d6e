/*
 * Forces a GeometryVisual3D to refresh with line-visibility sensitivity temporarily set, and
 * collects its surface models. Each update helper saves IsLineVisibilitySensitive, sets it, calls
 * ForceToUpdate, then restores the saved value, so the setting applies to that one update only.
 * GetAllSurfaceSlices walks the Surfaces model tree depth-first and gathers every leaf
 * GeometryModel3D into one list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 几何模型相关帮助类。
/// </summary>
public static class Geometry3DHelper
{
    /// <summary>
    /// 强制更新一次。忽略掉模型的可见性。
    /// </summary>
    /// <param name="geometry">几何图形。</param>
    public static void ForceToUpdateIgnoringVisibility(this GeometryVisual3D geometry)
    {
        var isSensitive = geometry.IsLineVisibilitySensitive;
        geometry.IsLineVisibilitySensitive = false;
        geometry.ForceToUpdate();
        geometry.IsLineVisibilitySensitive = isSensitive;
    }

    /// <summary>
    /// 强制更新一次。基于模型的可见性。
    /// </summary>
    /// <param name="geometry">几何图形。</param>
    public static void ForceToUpdateWithVisibility(this GeometryVisual3D geometry)
    {
        var isSensitive = geometry.IsLineVisibilitySensitive;
        geometry.IsLineVisibilitySensitive = true;
        geometry.ForceToUpdate();
        geometry.IsLineVisibilitySensitive = isSensitive;
    }

    /// <summary>
    /// 如果几何图形尚未完成操纵，那么强制更新一次。基于模型的可见性。
    /// </summary>
    /// <param name="geometry">几何图形。</param>
    public static void ForceToUpdateWithVisibilityIfUninitialized(this GeometryVisual3D geometry)
    {
        // All returns true when Lines is empty, so a geometry with no lines still gets updated
        // here.
        if (geometry.Lines.All(x => x.IsVisible))
        {
            var isSensitive = geometry.IsLineVisibilitySensitive;
            geometry.IsLineVisibilitySensitive = true;
            geometry.ForceToUpdate();
            geometry.IsLineVisibilitySensitive = isSensitive;
        }
    }

    /// <summary>
    /// 获取面的所有细分模型。
    /// </summary>
    /// <param name="geometry">几何图形。</param>
    public static IList<GeometryModel3D> GetAllSurfaceSlices(GeometryVisual3D geometry)
    {
        List<GeometryModel3D> models = new List<GeometryModel3D>();
        GetGeometryModel3Ds(geometry.Surfaces, models);
        return models;
    }

    /// <summary>
    /// Flattens nested groups in child order: a group holding [A, group[B, C]] yields A, B, C.
    /// Model3D types that are neither GeometryModel3D nor Model3DGroup, such as lights, add
    /// nothing.
    /// </summary>
    private static void GetGeometryModel3Ds(Model3D model, ICollection<GeometryModel3D> models)
    {
        if (model is GeometryModel3D geometry)
        {
            models.Add(geometry);
            return;
        }

        if (model is Model3DGroup group)
        {
            foreach (Model3D geometryModel in group.Children)
            {
                GetGeometryModel3Ds(geometryModel, models);
            }
        }
    }
}
