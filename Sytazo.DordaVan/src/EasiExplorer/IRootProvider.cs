using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Sytazo.DordaVan.Explorer;

namespace Sytazo.DordaVan.EasiExplorer
{
    /// <summary>
    /// 根提供器接口
    /// </summary>
    public interface IRootProvider
    {
        /// <summary>
        /// 添加一个根项时发生
        /// </summary>
        event EventHandler<string[]> ItemsAdded;

        /// <summary>
        /// 移除根项时发生
        /// </summary>
        event EventHandler<string[]> ItemsRemoved;

        /// <summary>
        /// 获取根项目
        /// </summary>
        /// <param name="token">Token<see cref="CancellationToken"/></param>
        /// <param name="isFd">共享盘</param>
        /// <returns></returns>
        Task<IList<RootItem>> GetRootSourceAsync(CancellationToken token, bool isFd=false);

        /// <summary>
        /// 增加一个根项
        /// </summary>
        /// <param name="item">根项<see cref="RootItem"/></param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Add(RootItem item);

        /// <summary>
        /// 移除一个根项
        /// </summary>
        /// <param name="item">根项<see cref="RootItem"/></param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Remove(RootItem item);
    }
}
