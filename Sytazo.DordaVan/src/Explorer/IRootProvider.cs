/*
 * Supplies the list of top-level locations asynchronously with cancellation, and lets callers add
 * or remove RootItem entries, each call returning a success flag. Additions and removals are
 * reported as string arrays.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.DordaVan.Explorer
{
    public interface IRootProvider
    {
        event EventHandler<string[]> ItemsAdded;

        event EventHandler<string[]> ItemsRemoved;


        /// <summary>
        /// 获得根目录
        /// </summary>
        /// <param name="token">取消的标志</param>
        /// <param name="isDisplayMode">是否是直播相关的列表</param>
        /// <returns></returns>
        Task<IList<RootItem>> GetRootSourceAsync(CancellationToken token, bool isDisplayMode = false);

        bool Add(RootItem item);

        bool Remove(RootItem item);
    }
}
