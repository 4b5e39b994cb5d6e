using System.Collections.Generic;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    public interface IErasingTester
    {
        /// <summary>
        /// 对墨迹进行擦除测试
        /// </summary>
        /// <param name="stroke">墨迹</param>
        /// <returns>返回一个元组，表示是否擦除成功，以及擦除产生的新墨迹。
        ///          Item1 是否擦除成功 true 擦除成功，false 没有进行擦除
        ///          Item2 对墨迹进行擦除产生的结果
        /// </returns>
        (bool, IEnumerable<Stroke>) EraseTest(Stroke stroke);

        /// <summary>
        /// 对图形进行擦除测试
        /// </summary>
        /// <param name="elementGeometry">图形的几何信息</param>
        /// <param name="slideToElementTransfrom">幻灯片中的图形到几何的变换</param>
        /// <returns>返回一个元组，表示是否擦除成功，以及擦除后的几何信息。
        ///          Item1 是否擦除成功 true 擦除成功，false 没有进行擦除
        /// </returns>
        (bool, Geometry) EraseTest(Geometry elementGeometry, Transform slideToElementTransfrom);

               /// <summary>
               /// Moves the eraser before the next EraseTest calls. The argument is passed by
               /// read-only reference, so the callee cannot modify the caller's value.
               /// </summary>
               void Move(in EraserTouchEventArgs eraserTouchEventArgs);
        
    }
}
