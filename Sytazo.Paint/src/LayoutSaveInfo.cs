/*
 * Declares the stored form of a slide's layout: its layout type, a path to the layout target, and
 * a list of placeholder id and type pairs. The SaveInfo attributes map each property to a stored
 * name, and the Layout contract is also registered as an extension of SlideSaveInfo.
 */
using System.Collections.Generic;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Uri = Sytazo.Storage.Standard.Uri;

namespace Sytazo.Paint;

/// <summary>
/// 布局
/// </summary>
[SaveInfoContract("Layout", Description = "布局")]
[SaveInfoExtension("Layout", typeof(SlideSaveInfo), Description = "布局")]
public class LayoutSaveInfo : SaveInfo
{
    /// <summary>
    /// 类型
    /// </summary>
    [SaveInfoMember("Type")]
    public SlideLayoutType Type { get; set; }
    
    /// <summary>
    /// slideLayout路径
    /// </summary>
    [SaveInfoMember("TargetPath")]
    public Uri TargetPath { get; set; }

    /// <summary>
    /// 占位符
    /// </summary>
    [SaveInfoMember("Placeholders")]
    public List<PlaceholderMap> PlaceholderMaps { get; set; }
    
    
    /// <summary>
    /// Copies into a new list, so adding or removing entries on the clone leaves the source
    /// unchanged, but the PlaceholderMap objects are shared by both.
    /// </summary>
    public LayoutSaveInfo Clone()
    {
        // A null PlaceholderMaps becomes an empty list in the clone, so code that reads a clone
        // never sees null there.
        return new LayoutSaveInfo
        {
            Type = Type,
            TargetPath = TargetPath,
            PlaceholderMaps = PlaceholderMaps == null ? new List<PlaceholderMap>() : new List<PlaceholderMap>(PlaceholderMaps)
        };
    }
}

/// <summary>
/// 占位符
/// </summary>
[SaveInfoContract("PlaceholderMap")]
public class PlaceholderMap : SaveInfo
{
    /// <summary>
    /// 占位符id
    /// </summary>
    [SaveInfoMember("Id")]
    public string Id { get; set; }
    
    /// <summary>
    /// 占位符类型
    /// </summary>
    [SaveInfoMember("Type")]
    public PlaceholderType Type { get; set; }
}
