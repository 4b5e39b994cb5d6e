using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Sytazo.DordaVan.Explorer;

namespace Sytazo.DordaVan.EasiExplorer
{
    /// <summary>
    /// Lists and changes files for the explorer; the change events report full batches as string
    /// arrays, and a rename is reported separately with its own argument type.
    /// </summary>
    public interface IFileProvider
    {
        /// <summary>
        /// 是否监听文件夹的改变
        /// </summary>
        bool IsFolderChangedListeningEnable
        {
            // When this is false, ItemsAdded, ItemsRemoved and ItemRenamed are expected not to
            // fire for changes made outside the provider.
            get; set;
        }

        /// <summary>
        /// 增加文件时发生
        /// </summary>
        event EventHandler<string[]> ItemsAdded;

        /// <summary>
        /// 移除文件或文件夹时发生
        /// </summary>
        event EventHandler<string[]> ItemsRemoved;

        /// <summary>
        /// 文件重命名时发生
        /// </summary>
        event EventHandler<FileItemRenameEventArgs> ItemRenamed;

        /// <summary>
        /// 根据路径得到包含的文件
        /// </summary>
        /// <param name="path">文件夹</param>
        /// <param name="filter">筛选器<see cref="FileFilter"/></param>
        /// <param name="token">取消<see cref="CancellationToken"/></param>
        /// <returns>返回文件的列表</returns>
        Task<IList<FileItem>> GetFilesAsync(string path, FileFilter filter,CancellationToken token);

        /// <summary>
        /// 根据文件夹文件项得到包含的文件
        /// </summary>
        /// <param name="folderItem">文件夹文件项<see cref="FileItem"/></param>
        /// <param name="filter">筛选器<see cref="FileFilter"/></param>
        /// <param name="token">取消<see cref="CancellationToken"/></param>
        /// <returns>返回文件的列表</returns>
        Task<IList<FileItem>>  GetFilesAsync(FileItem folderItem, FileFilter filter, CancellationToken token);


        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="file">文件项<see cref="FileItem"/></param>
        /// <returns></returns>
        bool Add(FileItem file);

        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="files">多个文件项<see cref="FileItem"/></param>
        /// <returns></returns>
        bool Add(FileItem[] files);

        /// <summary>
        /// 删除文件夹或文件
        /// </summary>
        /// <param name="file">文件项<see cref="FileItem"/></param>
        /// <returns></returns>
        bool Delete(FileItem file);

        /// <summary>
        /// 删除多个文件夹或文件
        /// </summary>
        /// <param name="files">文件项数组<see cref="FileItem"/></param>
        /// <returns></returns>
        bool Delete(FileItem[] files);

        /// <summary>
        /// 移动一个文件或文件夹
        /// </summary>
        /// <param name="file">文件或文件夹</param>
        /// <param name="oldPath">需要移动的文件或文件夹</param>
        /// <param name="newPath">移动到的位置</param>
        /// <returns></returns>
        bool Move(FileItem file,string oldPath,string newPath);

        /// <summary>
        /// 移动多个文件或文件夹
        /// </summary>
        /// <param name="files">多个文件或文件夹</param>
        /// <param name="oldPath">需要移动的文件或文件夹</param>
        /// <param name="newPath">移动到的位置</param>
        /// <returns></returns>
        bool Move(FileItem[] files, string oldPath, string newPath);

        /// <summary>
        /// 文件或文件夹重命名
        /// </summary>
        /// <param name="file">文件或文件夹</param>
        /// <param name="newName">新的名称</param>
        /// <returns></returns>
        bool Rename(FileItem file, string newName);
    }
}
