/*
 * Ink record for the BeautifiedInk contract: the shared ink fields plus two end-point flags, both
 * false in a new instance. No constructor sets Type here, so it stays null until assigned.
 */
using Sytazo.Storage;

namespace Sytazo.Paint.Inks.Storage;

/// <summary>
/// 美化笔
/// </summary>
[SaveInfoContract("BeautifiedInk", Description = "美化笔")]
public class BeautifiedInkSaveInfo : InkSaveInfo
{
    private bool hasStartPoint;
    private bool hasEndPoint;

    /// <summary>
    /// 该笔迹的第一个点是否是书写的第一个点。
    /// </summary>
    [SaveInfoMember("HasStartPoint", Description = "该笔迹的第一个点是否是书写的第一个点。")]
    public bool HasStartPoint
    {
        get => hasStartPoint;
        set => hasStartPoint = value;
    }

    /// <summary>
    /// 该笔迹的最后一个点是否是书写的最后一个点。
    /// </summary>
    [SaveInfoMember("HasEndPoint", Description = "该笔迹的最后一个点是否是书写的最后一个点。")]
    public bool HasEndPoint
    {
        get => hasEndPoint;
        set => hasEndPoint = value;
    }
}
