/*
 * Returning null from HitTestCore means the viewer itself is never a hit-test result, while its
 * content is still hit-tested as usual.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace EasiNote.UI.SlideBallManagement.Controls
{
    /// <summary>
    /// 为了支持把手页面管理内绑定的键盘消息
    /// 需要消息穿透具有滚动条的容器ListBox
    /// </summary>
    internal class TransparentScrollViewer : ScrollViewer
    {
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            return null;
        }
    }
}
