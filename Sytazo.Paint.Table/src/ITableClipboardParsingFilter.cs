using System.Collections.Generic;

namespace Sytazo.Paint.Table
{
    /// <summary>
    /// 粘贴板解析表格过滤器
    /// </summary>
    public interface ITableClipboardParsingFilter
    {
        /// <summary>
        /// 粘贴处理方法
        /// </summary>
        /// <param name="args"></param>
        TableElementPastingFilterResult OnPasting(TableElementPastingArgs args);
    }

    /// <summary>
    /// 表格粘贴板解析过滤器复合
    /// </summary>
    internal interface ITableClipboardParsingFilterProvider
    {
        /// <summary>
        /// 获取表格粘贴过滤器列表
        /// </summary>
        /// <returns></returns>
        IEnumerable<ITableClipboardParsingFilter> GetTableClipboardParsingFilters();
    }
}
