/*
 * HitPart adds the parts of an element that were hit to a caller-supplied list, and HittedObject
 * gets or sets a hit object.
 */
using System.Collections.Generic;

namespace Sytazo.Paint
{
    public interface IElementPartHittable
    {
        /// <summary>
        /// 检测并获取命中的图形部位
        /// </summary>
        /// <param name="hittedObjects">命中的图形部位</param>
        void HitPart(List<object> hittedObjects);
        //命中对象
        object HittedObject { set; get; }
    }
}
