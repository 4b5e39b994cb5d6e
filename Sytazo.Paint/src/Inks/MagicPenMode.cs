/*
 * Builds the dynamic ink for the magic pen from the slide's InkBoardSettings. It returns an
 * image-stamp ink for InkType.Image; for other types it returns a RoadDynamicInk whose stroke
 * class is chosen by the ink type. Every created ink gets a fresh GUID id. On commit, the ink
 * becomes a static element with that same id, is added to the current slide and is recorded as an
 * add operation. The static flag RiverStroke.IsDirectionInit is reset both when a river ink is
 * created and when one is committed.
 */
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 魔法笔模式，可以根据设置绘制长城等
/// </summary>
public class MagicPenMode : PenMode
{
    public MagicPenMode()
    {
    }

    /// <summary>
    /// 初始化新实例
    /// </summary>
    protected MagicPenMode(ModeSettings modeSettings) : base(modeSettings)
    {
    }

    /// <summary>
    /// 添加笔迹到幻灯片中
    /// </summary>
    /// <param name="dynamicInk">动态笔迹兑现</param>
    protected internal override void AddInkIntoSlide(DynamicInk dynamicInk)
    {
        // Only a road ink of type River resets the shared direction flag here. Railway and
        // Greatwall inks leave it untouched.
        if (dynamicInk is RoadDynamicInk roadDynamicInk && roadDynamicInk.StrokeType == InkType.River)
        {
            RiverStroke.IsDirectionInit = false;
        }

        // Unlike the hard-pen mode, the id is copied unconditionally. This relies on
        // CreateDynamicInkBySetting always assigning one.
        var element = dynamicInk.AsStatic();
        ((IIdDefinition)element).SetId(dynamicInk.InkId);

        CurrentSlide.Add(element);

        InsertAddingOperation(element);
    }

    /// <summary>
    /// 新建一个动态笔迹
    /// </summary>
    protected override DynamicInk CreateDynamicInk()
    {
        var inkBoardSettings = CurrentSlide.GetSettings<InkBoardSettings>();
        return CreateDynamicInkBySetting(inkBoardSettings);
    }

    /// <summary>
    /// 根据设置创建笔迹
    /// </summary>
    protected DynamicInk CreateDynamicInkBySetting(InkBoardSettings settings)
    {
        // The image path passes the scale without a range check, while the road path goes through
        // MagicStrokeInfo, which throws ArgumentException for a scale ≤ 0.
        var scale = settings.InkScale;
        if (settings.InkType == InkType.Image)
        {
            return new ImageDynamicInk(CurrentSlide, settings, scale)
            {
                InkId = Guid.NewGuid().ToString("N")
            };
        }

        MagicStrokeInfo magicStrokeInfo;
        switch (settings.InkType)
        {
            case InkType.Railway:
                magicStrokeInfo = new MagicStrokeInfo(settings.InkType, typeof(RailwayStroke), scale);
                break;
            case InkType.River:
                magicStrokeInfo = new MagicStrokeInfo(settings.InkType, typeof(RiverStroke), scale);
                RiverStroke.IsDirectionInit = false;
                break;
            // Any ink type other than Image, Railway or River falls through to the Greatwall
            // stroke.
            default:
                magicStrokeInfo = new MagicStrokeInfo(settings.InkType, typeof(GreatwallStroke), scale);
                break;
        }

        return new RoadDynamicInk(CurrentSlide, settings, magicStrokeInfo)
        {
            InkId = Guid.NewGuid().ToString("N")
        };
    }
}
