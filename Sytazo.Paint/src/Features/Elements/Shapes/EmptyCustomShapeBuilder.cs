/*
 * Default ICustomShapeBuilder that treats no saved shape as custom, and whose Build returns null.
 */
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 默认的自定义图形解析器
    /// </summary>
    public class EmptyCustomShapeBuilder : ICustomShapeBuilder
    {
        public bool IsCustomShape(ShapeSaveInfo shapeSaveInfo)
        {
            return false;
        }

        public ICustomShape Build(ShapeSaveInfo shapeSaveInfo)
        {
            return null;
        }
    }
}
