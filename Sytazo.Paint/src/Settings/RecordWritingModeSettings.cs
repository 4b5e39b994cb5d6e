/*
 * Holds the single switch for the record-writing mode, written through SetValue.
 */
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Settings;

/// <summary>
/// 录制书写的设置
/// </summary>
public class RecordWritingModeSettings : BoardSettings
{
    private bool _needCollectStrokeDetails;

    /// <summary>
    /// 是否记录每一笔的点的细节（时间等）
    /// </summary>
    public bool NeedCollectStrokeDetails
    {
        get => _needCollectStrokeDetails;
        set => SetValue(ref _needCollectStrokeDetails, value);
    }
}
