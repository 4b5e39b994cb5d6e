/*
 * Records stylus points per device while strokes are written, so a finished stroke can later take
 * its points by device id. Mouse input, recognised by DynamicRenderer.MouseId, goes to a single
 * nullable collection; every other device id gets its own dictionary entry, created on first
 * collection. Points append to the device's current collection until PopStrokePointDetails hands
 * it over and clears it, or RemoveCollectStrokePointDetail discards it, so the next stroke from
 * that device starts empty.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 书写墨迹的记录器。
/// </summary>
internal class WritingInkRecorder
{
    /// <summary>
    /// 获取设备 id 对应的笔画的轨迹点集合，并且清除记录。
    /// </summary>
    /// <param name="id">设备 id。</param>
    /// <returns>笔画的轨迹点集合。若不存在则返回 Null。</returns>
    public StrokePointCollection? PopStrokePointDetails(int id)
    {
        if (IsMouse(id))
        {
            // 以前的设计将鼠标写墨迹的 id 设置为 -1.这里延续了下来。
            StrokePointCollection? res = MouseStrokePointDetailsList;
            // Clearing the slot means a second pop without new input returns null.
            MouseStrokePointDetailsList = null;
            return res;
        }

        StrokePointCollection? result;
        // An unknown id, or one already popped or removed, yields null instead of throwing.
        if (StrokePointDetailsList.TryGetValue(id, out StrokePointCollection? collection))
        {
            StrokePointDetailsList.Remove(id);
            result = collection;
        }
        else
        {
            result = null;
        }

        return result;
    }

    /// <summary>
    /// 记录笔的数据坐标点。
    /// </summary>
    /// <param name="stylusPointCollectionInfo">墨迹的采样点信息。</param>
    public void CollectStrokePointDetails(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
    {
        // Unpacks the device id and points from the renderer's batch and defers to the other
        // overload.
        CollectStrokePointDetails(stylusPointCollectionInfo.StrokeInfo.StylusDeviceId,
            stylusPointCollectionInfo.StylusPlugInCollection);
    }

    /// <summary>
    /// 记录笔的数据坐标点。
    /// </summary>
    /// <param name="id">设备 id。</param>
    /// <param name="stylusPlugInCollection">墨迹的采样点信息。</param>
    public void CollectStrokePointDetails(int id, StylusPointCollection stylusPlugInCollection)
    {
        // Each call appends, so the down, move and up batches of one stroke accumulate in one
        // collection until it is popped.
        if (IsMouse(id))
        {
            if (MouseStrokePointDetailsList is null)
            {
                MouseStrokePointDetailsList = new StrokePointCollection();
            }

            AddStrokePointCollection(MouseStrokePointDetailsList, stylusPlugInCollection);
        }
        else
        {
            if (!StrokePointDetailsList.TryGetValue(id, out StrokePointCollection? collection))
            {
                collection = new StrokePointCollection();
                StrokePointDetailsList[id] = collection;
            }

            AddStrokePointCollection(collection, stylusPlugInCollection);
        }
    }

    /// <summary>
    /// 删除,记录的墨迹的轨迹
    /// </summary>
    /// <param name="strokeInfoStylusDeviceId">设备 id。</param>
    public void RemoveCollectStrokePointDetail(int strokeInfoStylusDeviceId)
    {
        if (IsMouse(strokeInfoStylusDeviceId))
        {
            MouseStrokePointDetailsList = null;
        }
        else
        {
            // Removing an id that is absent does nothing.
            StrokePointDetailsList.Remove(strokeInfoStylusDeviceId);
        }
    }

    /// <summary>
    /// 笔画轨迹点的记录表。
    /// </summary>
    private readonly Dictionary<int, StrokePointCollection> _strokePointDetailsList = new();

    private Dictionary<int, StrokePointCollection> StrokePointDetailsList => _strokePointDetailsList;

    private StrokePointCollection? _mouseStrokePointDetailsList;

    private StrokePointCollection? MouseStrokePointDetailsList
    {
        get => _mouseStrokePointDetailsList;
        set => _mouseStrokePointDetailsList = value;
    }

    /// <summary>
    /// Only the exact MouseId value counts as mouse; every other id, including negative ones, goes
    /// to the dictionary.
    /// </summary>
    private static bool IsMouse(int id)
    {
        return id == DynamicRenderer.MouseId;
    }

    private static void AddStrokePointCollection(StrokePointCollection strokePointCollection,
        StylusPointCollection stylusPointCollection)
    {
        foreach (StylusPoint stylusPoint in stylusPointCollection)
        {
            strokePointCollection.Add(stylusPoint);
        }
    }
}
