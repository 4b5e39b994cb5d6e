using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.Paint;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Table;
using Sytazo.Storage;
using Sytazo.Storage.Encryption;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Start
{
    /// <summary>
    /// The board's document file: Sytazo.Paint's <see cref="DocumentStorageModel"/> (the board and its slides as save infos)
    /// in a zip through Sytazo.Storage's compound-document storage, with the parser version in its "version" entry.
    /// </summary>
    public class BoardDocument
    {
        private const string Format = "xml";
        private const string Version = "1.0";

        private readonly CompoundDocumentStorage<DocumentStorageModel, string> _storage;

        public BoardDocument()
        {
            var manager = SaveInfoManager = new SaveInfoManager();
            manager.Load(typeof(Board).Assembly, typeof(RichTextSaveInfo).Assembly, typeof(DocumentStorageModel).Assembly,
                typeof(TableElement).Assembly, typeof(Sytazo.EasiNote.FunctionDraw.MathCoordinateSaveInfo).Assembly);
            var parsers = new SaveInfoParserManager();
            parsers.AddCurrentParser(Format, Version, new XmlCompoundDocumentSaveInfoParser(manager));
            _storage = new CompoundDocumentStorage<DocumentStorageModel, string>(parsers, new DocumentFileAdapter(),
                new CompoundDocumentReferenceManager(), null, new FileContentParserManager(), null);
        }

        /// <summary>
        /// The save infos of the board's elements (Sytazo.Paint.Framework, the text of Sytazo.Windows.TextEditorPlus, Sytazo.Paint and the tables of Sytazo.Paint.Table), which the
        /// document's parser reads and writes.
        /// </summary>
        public SaveInfoManager SaveInfoManager { get; }

        /// <summary>
        /// The file the board was opened from or last saved to; null for a new board.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Puts the document's slides on the board in place of its own.
        /// </summary>
        public void Open(Board board, string fileName)
        {
            try
            {
                var model = _storage.Open(Path.GetFullPath(fileName));
                var slides = InSavedOrder(model).Select(info =>
                {
                    var slide = new Slide();
                    slide.SetSaveInfo(info);
                    return slide;
                }).ToArray();
                if (model.Board != null && model.Board.SlideWidth > 0 && model.Board.SlideHeight > 0)
                {
                    board.SlideSize = new System.Windows.Size(model.Board.SlideWidth, model.Board.SlideHeight);
                }
                board.Clear(slides);
                FileName = Path.GetFullPath(fileName);
            }
            catch (Exception exception) when (exception is StorageException || exception is IOException || exception is UnauthorizedAccessException)
            {
                ServiceManager.DialogService.Show(exception.Message, fileName);
            }
        }

        /// <summary>
        /// The document's slides in the order the board saved their ids, not in the order the zip lists their files.
        /// </summary>
        private static IEnumerable<SlideSaveInfo> InSavedOrder(DocumentStorageModel model) =>
            model.Slides.OrderBy(info => model.Board?.SlideIds.IndexOf(info.Id));

        public void SaveAs(Board board, string fileName)
        {
            try
            {
                var model = new DocumentStorageModel
                {
                    Board = new BoardSaveInfo
                    {
                        SlideWidth = board.SlideSize.Width,
                        SlideHeight = board.SlideSize.Height,
                        SlideIds = board.Slides.Select(slide => slide.Id).ToList(),
                    },
                    Slides = board.Slides.Select(slide => slide.GetSaveInfo()).ToList(),
                };
                model.Document.Name = Path.GetFileNameWithoutExtension(fileName);
                model.Document.DocumentVersion = Version;
                _storage.SaveAs(model, Path.GetFullPath(fileName));
                FileName = Path.GetFullPath(fileName);
            }
            catch (Exception exception) when (exception is StorageException || exception is IOException || exception is UnauthorizedAccessException)
            {
                ServiceManager.DialogService.Show(exception.Message, fileName);
            }
        }

        /// <summary>
        /// The program's part of the file format: the "version" entry, written with the document and read back to
        /// pick the parser.
        /// </summary>
        private class DocumentFileAdapter : CompoundDocumentFileAdapter
        {
            protected override string VersionPath => "version";

            protected override bool GetVersion(string text, out string version)
            {
                version = text.Trim();
                return version.Length > 0;
            }

            public override void Save(CompoundDocument document, string target)
            {
                var versionFile = Path.GetTempFileName();
                File.WriteAllText(versionFile, document.Version);
                document.AddFile(versionFile, VersionPath);
                base.Save(document, target);
            }
        }
    }
}
