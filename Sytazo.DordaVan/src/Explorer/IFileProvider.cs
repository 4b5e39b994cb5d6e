/*
 * Supplies folder contents and file operations. Listing is asynchronous and cancellable, and takes
 * either a path or a folder FileItem together with a FileFilter. Add, delete, move and rename are
 * synchronous and return a success flag. Add, delete and move accept one item or an array, and
 * move also takes the old and new paths. Changes are reported through ItemsAdded and ItemsRemoved
 * as string arrays, and through ItemRenamed with its own event arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.DordaVan.Explorer
{
    public interface IFileProvider
    {
        event EventHandler<string[]> ItemsAdded;

        event EventHandler<string[]> ItemsRemoved;

        event EventHandler<FileItemRenameEventArgs> ItemRenamed;

        /// <summary>
        /// 当前文件夹是否处于监听状态
        /// </summary>
        bool IsFolderChangedListeningEnable { get; set; }

        Task<IList<FileItem>> GetFilesAsync(string path, FileFilter filter, CancellationToken token);

        Task<IList<FileItem>> GetFilesAsync(FileItem folderItem, FileFilter filter, CancellationToken token);

        bool Add(FileItem file);

        bool Add(FileItem[] files);

        bool Delete(FileItem file);

        bool Delete(FileItem[] files);

        bool Move(FileItem file, string oldPath, string newPath);

        bool Move(FileItem[] files, string oldPath, string newPath);

        bool Rename(FileItem file, string newName);
    }
}
