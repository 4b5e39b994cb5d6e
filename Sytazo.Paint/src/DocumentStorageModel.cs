/*
 * Describes how a board document is laid out when persisted: one board entry stored under the name
 * Board, and a list of slide entries stored under the Slides path, each named Slide_ followed by
 * digits. As a compound-document appendant, it hands the storage layer the items held by
 * CompoundDocumentAppendantRegister rather than a list of its own.
 */
using System.Collections.Generic;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Storage;
using Sytazo.Storage;

namespace Sytazo.Paint
{
    /// <summary>
    /// 表示画板文档做持久化存储时使用的，定义文档存储文档结构的实体模型。
    /// </summary>
    [StorageInfoContract]
    public class DocumentStorageModel : CompoundDocumentStorageModel, ICompoundDocumentAppendant
    {
        private BoardSaveInfo board;
        private IList<SlideSaveInfo> slides;

        /// <summary>
        /// 获取或设置白板文档存储时使用的<see cref="BoardSaveInfo"/>。
        /// </summary>
        [StorageInfoMember(Name = "Board")]
        public BoardSaveInfo Board
        {
            get => board;
            set { board = value; }
        }

        /// <summary>
        /// 获取或设置<see cref="Board"/>存储时使用的幻灯片存储实体信息列表。
        /// </summary>
        [StorageInfoMember(Name = "Slide_{0}", NameRegex = @"Slide_[\d]+", Path = "Slides")]
        public IList<SlideSaveInfo> Slides
        {
            get => slides;
            set { slides = value; }
        }

        /// <summary>
        /// Explicit interface implementation, so the appendant items are reachable only through
        /// ICompoundDocumentAppendant and not from the model's public members.
        /// </summary>
        IList<ICompoundDocumentAppendantItem> ICompoundDocumentAppendant.GetAppendantItems()
        {
            return CompoundDocumentAppendantRegister.DocumentAppendantItems;
        }
    }
}
