using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 擦除逻辑接口
    /// </summary>
    public class EraserHandler
    {
        /// <summary>
        /// 是否可以激活板子中的擦除事件
        /// </summary>
        public bool CanActivateEventHelper { get; set; } = true;

        /// <summary>
        /// 橡皮尺寸
        /// </summary>
        public Size EraserSize { get; set; }

        /// <summary>
        /// Slide的Id
        /// </summary>
        public virtual string SlideId { get; }

        /// <summary>
        /// 擦除开始回调
        /// Erase开始的附加操作
        /// </summary>
        public virtual void OnErasingStarted()
        {
        }
        
        /// <summary>
        /// 扩展方法，用于操作之前扩展
        /// </summary>
        /// <param name="point"></param>
        public virtual void OnErasingSectionStarted(Point point)
        {
        }

        /// <summary>
        /// 板子中某次擦除完成后的回调
        /// </summary>
        public virtual void OnErasingSectionCompleted()
        {
        }

        /// <summary>
        /// 擦除完成回调
        /// </summary>
        /// <returns>擦除产生的操作</returns>
        public virtual IOperation OnErasingCompleted()
        {
            // By default no undoable operation results; override to return one from the erase.
            return null;
        }

        /// <summary>
        /// 擦除结束后预处理
        /// </summary>
        public virtual void OnPreviewErasingCompleted()
        {
        }

        /// <summary>
        /// 擦除取消
        /// </summary>
        public virtual void OnErasingCanceled()
        {
        }

        /// <summary>
        /// 具体擦除的模块
        /// </summary>
        public virtual void EraseCore(IList<Point> points)
        {
        }
    }
}
