/*
 * Serializable container for a list of element save infos, stored under the "ElementCollection"
 * contract.
 */
using System.Collections.Generic;
using Sytazo.Storage;

namespace  Sytazo.Paint.Framework
{
    /// <summary>
    /// 定义元素存储信息集合。
    /// </summary>
    [SaveInfoContract("ElementCollection", Description = "元素存储集合")]
    public class ElementSaveInfoCollection : SaveInfo
    {
        /// <summary>
        /// No default is assigned, so Elements is null until set.
        /// </summary>
        private IList<ElementSaveInfo> elements;

        /// <summary>
        /// 获取或设置 Element 存储集合。
        /// </summary>
        [SaveInfoMember("Elements", Description = "元素存储集合")]
        public IList<ElementSaveInfo> Elements
        {
            get { return elements; }
            set { elements = value; }
        }
    }
}
