/*
 * Plain event data for a file item rename, holding the old and new full paths and the new name
 * exactly as they are passed to the constructor.
 */
using System;

namespace Sytazo.DordaVan.Explorer
{
    public class FileItemRenameEventArgs : EventArgs
    {
        public string OldFullPath { get; set; }

        public string NewFullPath { get; set; }

        public string NewName { get; set; }

        public FileItemRenameEventArgs(string oldFullPath, string newFullPath, string newName)
        {
            OldFullPath = oldFullPath;
            NewFullPath = newFullPath;
            NewName = newName;
        }
    }
}
