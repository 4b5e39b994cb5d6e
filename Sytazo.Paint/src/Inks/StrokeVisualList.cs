/*
 * Keeps the finished segment visuals of one wet stroke in the order they were added, plus the tip
 * visual that is still being drawn.
 */
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 一笔湿笔迹已经画出的分段与正在画的笔尖，在笔迹所在的线程里读写
    /// </summary>
    public class StrokeVisualList
    {
        private readonly List<Visual_.StrokeVisual> _strokeVisuals = new List<Visual_.StrokeVisual>();

        public int Count => _strokeVisuals.Count;

        public IReadOnlyList<Visual_.StrokeVisual> StrokeVisuals => _strokeVisuals;

        /// <summary>
        /// 笔尖，尚未成为分段的最后那些点
        /// </summary>
        public DrawingVisual StrokeTipVisual { get; set; }

        public void AddLast(Visual_.StrokeVisual strokeVisual)
        {
            _strokeVisuals.Add(strokeVisual);
        }

        /// <summary>
        /// 笔迹干燥后要从容器里移除的全部可视对象：各分段加上笔尖
        /// </summary>
        public List<DrawingVisual> GetDryingDrawVisual()
        {
            // One extra slot is reserved for the tip. Each call returns a new list holding the
            // segments in order, then the tip if it is set.
            var visuals = new List<DrawingVisual>(_strokeVisuals.Count + 1);
            visuals.AddRange(_strokeVisuals);
            if (StrokeTipVisual != null)
            {
                visuals.Add(StrokeTipVisual);
            }

            return visuals;
        }
    }
}
