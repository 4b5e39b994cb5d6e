using System.Collections.Generic;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 点擦同步参数委托
    /// </summary>
    public class SelectEraseOperationSynchronousEventArgs : OperationSynchronousEventArgs
    {
        /// <summary>
        /// 接受移除的笔迹id集合给App层
        /// </summary>
        public List<string> DeletedInkIdList { get; set; }
    }
}
