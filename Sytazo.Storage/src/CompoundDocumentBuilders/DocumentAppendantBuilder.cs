/*
 * Turns the items an appendant exposes into file entries and adds them to a compound document.
 * AppendFileItem creates a builder bound to the document. Build then asks each item for its
 * SaveInfo against that document and passes it, with the trimmed relative path, to the supplied
 * function. Items that are null, have a blank path, yield no SaveInfo or throw are dropped. Files
 * whose relative path already exists in the document are logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Storage.CompoundDocumentBuilders
{
    /// <summary>
    /// 文档附带文件构造器
    /// </summary>
    internal class DocumentAppendantBuilder
    {
        private Func<SaveInfo, string, FileItem> BuildFileItemFunc { get; }

        /// <summary>
        /// 日志记录器
        /// </summary>
        public CompoundDocumentLogger Logger { get; set; }

        /// <summary>
        /// 存储对象的原始文档
        /// </summary>
        public CompoundDocument OriginCompoundDocument { get; set; }

        /// <summary>
        /// 构建 <see cref="DocumentAppendantBuilder"/> 的新实例。
        /// </summary>
        /// <param name="buildFileItemFunc">构建文件项函数</param>
        public DocumentAppendantBuilder(Func<SaveInfo, string, FileItem> buildFileItemFunc)
        {
            this.BuildFileItemFunc = buildFileItemFunc;
        }

        /// <summary>
        /// 构建文件项列出的文件集合
        /// </summary>
        /// <param name="appendant">附属对象</param>
        /// <returns>文件集合</returns>
        public IList<FileItem> Build(ICompoundDocumentAppendant appendant)
        {
            List<FileItem> files = new List<FileItem>();
            foreach (ICompoundDocumentAppendantItem item in appendant.GetAppendantItems())
            {
                FileItem file = this.BuildOne(item);
                if (file != null)
                {
                    files.Add(file);
                }
            }
            return files;
        }

        /// <summary>
        /// Returns null instead of throwing, so one bad item does not abort the whole Build;
        /// exceptions are logged only when Logger is set.
        /// </summary>
        private FileItem BuildOne(ICompoundDocumentAppendantItem appendant)
        {
            if (appendant == null || string.IsNullOrWhiteSpace(appendant.RelativePath))
            {
                return null;
            }

            try
            {
                SaveInfo appendantSaveInfo = appendant.GetSaveInfo(this.OriginCompoundDocument);
                if (appendantSaveInfo == null)
                {
                    return null;
                }

                // The path is trimmed only here, so " a.png " is passed as "a.png"; the earlier
                // blank check just rejects empty or whitespace-only paths.
                return this.BuildFileItemFunc.Invoke(appendantSaveInfo, appendant.RelativePath.Trim());
            }
            catch (Exception e)
            {
                Logger?.Warning("Build AppendantItem Error; " + appendant.RelativePath + "; " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 将文档附属对象添加到文档中
        /// </summary>
        /// <param name="appendant">附属对象</param>
        /// <param name="document">文档</param>
        /// <param name="documentLogger">日志记录器</param>
        /// <param name="buildFileItemFunc">构建文件项函数</param>
        internal static void AppendFileItem(
            ICompoundDocumentAppendant appendant,
            CompoundDocument document,
            CompoundDocumentLogger documentLogger,
            Func<SaveInfo, string, FileItem> buildFileItemFunc
        )
        {
            DocumentAppendantBuilder builder = new DocumentAppendantBuilder(buildFileItemFunc);
            // Must be set before Build, because each item resolves its SaveInfo against this
            // document; Logger is left unset, so per-item failures are not logged.
            builder.OriginCompoundDocument = document;
            IList<FileItem> fileItems = builder.Build(appendant);
            foreach (FileItem fileItem in fileItems)
            {
                // Case-insensitive match, so an existing "Img/A.png" blocks a new "img/a.png".
                if (document.Files.Any(f => string.Equals(f.RelativePath, fileItem.RelativePath, StringComparison.OrdinalIgnoreCase)))
                {
                    documentLogger.Warning("CompoundDocument Append Error, Exist Same RelativePath " + fileItem.RelativePath);
                    continue;
                }

                document.AddFile(fileItem);
            }
        }
    }
}
