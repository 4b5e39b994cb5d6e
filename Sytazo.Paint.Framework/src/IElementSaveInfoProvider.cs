/*
 * Two-way mapping between an element and its ElementSaveInfo record: one method produces it, the
 * other applies it.
 */
using Sytazo.Storage;
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IElementSaveInfoProvider
    {
        /// <summary>
        /// 设置所有属性和状态为指定的内容。
        /// 建议在初始化时是设置 SaveInfo。
        /// </summary>
        /// <param name="elementSaveInfo"></param>
        void SetSaveInfo(ElementSaveInfo elementSaveInfo);

        ElementSaveInfo GetSaveInfo();
    }
}
