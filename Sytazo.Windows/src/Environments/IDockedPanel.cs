namespace Sytazo.Windows.Environments;

/// <summary>
/// 停靠在主窗口边上的面板：宿主显示或隐藏它之前先问它。
/// </summary>
public interface IDockedPanel
{
    /// <summary>
    /// 面板将要显示。
    /// </summary>
    void Show(DockPanelActionArgs args);

    /// <summary>
    /// 面板将要隐藏；设置 <see cref="DockPanelActionArgs.IsCanceled" /> 可以留下它。
    /// </summary>
    void Hide(DockPanelActionArgs args);
}

/// <summary>
/// 显示或隐藏停靠面板时宿主与面板之间传递的参数。
/// </summary>
public class DockPanelActionArgs
{
    /// <summary>
    /// 是否强制（不可取消）。
    /// </summary>
    public bool IsForce { get; set; }

    /// <summary>
    /// 面板取消了这次操作。
    /// </summary>
    public bool IsCanceled { get; set; }

    /// <summary>
    /// 面板请宿主播放默认的显示/隐藏动画。
    /// </summary>
    public bool UseDefaultStoryboard { get; set; }
}
