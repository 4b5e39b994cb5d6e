/*
 * Helpers for crop-to-shape pictures: they decide whether cropping applies, inset a host Border to
 * the clip shape's bounds, and replace a cover panel's contents with a PictureCropToShapePanel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images;

internal static class PictureCroppingShapeAdapter
{
    /// <summary>
    /// 是否需要使用裁剪至形状
    /// 需同时满足： <br />
    /// 1.图片不是预设样式 <br />
    /// 2.图片存在裁剪至形状信息 <br />
    /// 3.图片的边框是LineRahmenInfo
    /// </summary>
    internal static bool IsNeedUseCropToShape(Picture picture, PictureRahmenInfo? rahmenInfo)
    {
        return picture.PicturePresetStyle == PicturePresetStyleType.None
            && picture.PictureCropToShapeInfo is not null
            && rahmenInfo is LineRahmenInfo;
    }

    /// <summary>
    /// 设置图片适配
    /// </summary>
    internal static void SetPictureFillAdaptation(Border pictureHost, Size pictureSize, PictureCropToShapeInfo? cropToShapeInfo)
    {
        if (cropToShapeInfo is null)
        {
            return;
        }

        // With a NaN dimension no clip geometry is computed and the margin keeps its previous
        // value.
        if (double.IsNaN(pictureSize.Height) ||
            double.IsNaN(pictureSize.Width))
        {
            return;
        }

        var clipGeometry = cropToShapeInfo.GetClipGeometry(pictureSize);
        if (clipGeometry is null)
        {
            // 裁剪几何为空时取消边距
            pictureHost.Margin = new Thickness(0);
            return;
        }

        // 需要裁剪的范围
        var left = Math.Floor(clipGeometry.Bounds.Left);
        var top = Math.Floor(clipGeometry.Bounds.Top);
        var right = Math.Floor(pictureSize.Width - clipGeometry.Bounds.Right);
        var bottom = Math.Floor(pictureSize.Height - clipGeometry.Bounds.Bottom);

        // 裁剪至形状的形状全局范围
        pictureHost.Margin = new Thickness(left, top, right, bottom);
    }

    /// <summary>
    /// 取消图片适配
    /// </summary>
    internal static void RemovePictureFillAdaptation(Border pictureHost)
    {
        pictureHost.Margin = new Thickness(0);
    }

    /// <summary>
    /// 更新裁剪至形状遮罩
    /// </summary>
    internal static void UpdatePictureCropToShapeCover(PictureCropToShapeInfo? cropToShapeInfo, Panel cropToShapeCoverFrameHost)
    {
        // Returns early when either argument is null, which leaves any existing cover in place.
        if (cropToShapeInfo is null || cropToShapeCoverFrameHost is null)
        {
            return;
        }
        // 避免重复添加,每次更新前删除掉之前的线条
        RemovePictureCropToShapeCover(cropToShapeCoverFrameHost);
        var pictureCropToShapePanel = new PictureCropToShapePanel(cropToShapeInfo);
        cropToShapeCoverFrameHost.Children.Add(pictureCropToShapePanel);
    }

    /// <summary>
    /// 移除裁剪至形状遮罩
    /// </summary>
    internal static void RemovePictureCropToShapeCover(Panel cropToShapeCoverFrameHost)
    {
        cropToShapeCoverFrameHost.Children.Clear();
    }
}
