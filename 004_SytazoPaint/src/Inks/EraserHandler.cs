using System.Collections.Generic;
using System.Windows;
using Sytazo.Documents;
using Sytazo.IO;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 抽象擦除对象
    /// </summary>
    public class EraserHandler
    {
        public virtual string SlideId { get
        { return null;
        } }
        public  bool CanActivateEventHelper = true;

        /// <summary>
        /// 指定画布擦除橡皮尺寸
        /// </summary>
        public Size EraserSize { get; set; }

        /// <summary>
        /// 开始擦除时调用
        /// </summary>
        public virtual void OnErasingStarted() { }

        /// <summary>
        /// 当一次击中测试开始时调用此方法
        /// </summary>
        /// <param name="point"></param>
        public virtual void OnErasingSectionStarted(Point point) { }

        /// <summary>
        /// 当一微击中测试完成时调用此方法
        /// </summary>
        public virtual void OnErasingSectionCompleted() { }

        /// <summary>
        /// 擦除完成时调用此方法
        /// </summary>
        public virtual IOperation OnErasingCompleted()
        {
            return null;
        }

        /// <summary>
        /// 当预操作完成时调用
        /// </summary>
        public virtual void OnPreviewErasingCompleted() { }

        /// <summary>
        /// 当结束橡皮是调用此方法
        /// </summary>
        public virtual void OnErasingCanceled() { }

        /// <summary>
        /// 执行一次橡皮操作
        /// </summary>
        /// <param name="points"></param>
        public virtual void EraseCore(IList<Point> points) { }
    }
}
