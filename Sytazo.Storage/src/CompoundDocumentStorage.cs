/*
 * Opens and saves a TModel to and from a target through an adapter, and keeps the current
 * document, target and save info between calls. Open checks legality, version and completeness
 * through the adapter, then reads the model with DocumentReader. SaveAs and Save build a full
 * document with DocumentBuilder. The delta variants first try a partial build against the base
 * model and base document held by the state provider, and fall back to a full build. Save and
 * SaveDelta write to the stored Target, so they need a prior Open, SaveAs or SaveAsDelta. Logged
 * errors are reported when enabled and then thrown as DocumentFormatException.
 */
using System;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage.Encryption;

namespace Sytazo.Storage
{
    /// <summary>
    /// TModel must derive from CompoundDocumentStorageModel because builds and OnSaving read the
    /// Document save info and the thumbnail from it.
    /// </summary>
    public class CompoundDocumentStorage<TModel, TTarget> : IStorage<TModel, TTarget> where TModel : CompoundDocumentStorageModel
    {
        private readonly ParserProvider _parserProvider;
        private readonly FileProvider _fileProvider;
        private readonly ReferenceProvider _referenceProvider;

        /// <summary>
        /// Derived classes reach the file content parsers here. When the constructor received none,
        /// this is the default FileContentParserManager it created.
        /// </summary>
        protected IFileContentParserManager ContentParserManager => _fileProvider.ContentParserManager;

        private ICompoundDocumentAdapter<TTarget> DocumentAdapter { get; }

        private IReferenceManager ReferenceManager { get; }

        private CompoundDocumentStorageSetting Setting { get; }

        /// <summary>
        /// The value lives in the state provider rather than in a field, so the optional
        /// DocumentStateManager shares it, and both Saved and Hash read it.
        /// </summary>
        private CompoundDocument CurrentDocument
        {
            get => DocumentStateProvider.CurrentDocument;
            set => DocumentStateProvider.CurrentDocument = value;
        }

        private DocumentStateProvider<TModel> DocumentStateProvider { get; }

        /// <summary>
        /// Holds the save info of the last opened or built model. OnSaving copies its creation
        /// fields into later saves, and New sets it to null.
        /// </summary>
        private CompoundDocumentSaveInfo DocumentInfo { get; set; }

        /// <summary>
        /// This is the destination for Save and SaveDelta. Open, SaveAs and SaveAsDelta set it, and
        /// New resets it to default.
        /// </summary>
        private TTarget Target { get; set; }

        /// <summary>
        /// 当前文档是否已经保存或打开
        /// </summary>
        public bool Saved => CurrentDocument != null;

        /// <summary>
        /// 当前文档的哈希值
        /// </summary>
        [CanBeNull]
        public string Hash => CurrentDocument?.Hash;

        /// <summary>
        /// 是否启用差分增量保存
        /// </summary>
        public bool SupportsDelta { get; set; }

        #region PublicMethods

        /// <summary>
        /// 使用默认创建过程中使用的文件编码、缓存目录（Temp）、禁止保存报告、
        /// 默认保存行为：元数据解析器使用最新版本、所有资源视为存储过程中使用的相对路径
        /// 同默认文档版本保存文件
        /// </summary>
        public CompoundDocumentStorage(
            [NotNull] ISaveInfoParserManager saveInfoParserManager,
            [NotNull] ICompoundDocumentAdapter<TTarget> documentAdapter,
            [NotNull] IReferenceManager referenceManager)
            : this(
                saveInfoParserManager: saveInfoParserManager,
                documentAdapter: documentAdapter,
                referenceManager: referenceManager, null)
        {
        }

        /// <summary>
        /// 使用指定创建过程中使用的文档编码、禁止保存报告、默认保存行为：
        /// 元数据解析器使用最新版本、所有资源视为存储过程中使用的相对路径、
        /// 默认文档版本保存文件。
        /// </summary>
        /// <param name="saveInfoParserManager">
        /// 用于生成文档的元数据解析器管理器
        /// </param>
        /// <param name="documentAdapter">文档的适配器</param>
        /// <param name="referenceManager">文档资源的管理过程</param>
        /// <param name="setting">
        /// 指定生成文档的额外配置
        /// </param>
        /// <param name="fileContentParserManager">指定创建过程中使用的文件编码</param>
        /// <param name="documentStateManager">文档状态管理</param>
        public CompoundDocumentStorage(
            [NotNull] ISaveInfoParserManager saveInfoParserManager,
            [NotNull] ICompoundDocumentAdapter<TTarget> documentAdapter,
            [NotNull] IReferenceManager referenceManager,
            [CanBeNull] CompoundDocumentStorageSetting setting,
            [CanBeNull] IFileContentParserManager fileContentParserManager = null,
            [CanBeNull] DocumentStateManager<TModel> documentStateManager = null)
        {
            DocumentAdapter = documentAdapter;
            ReferenceManager = referenceManager;

            // A null setting yields the defaults: a cache in the system temp directory and reports
            // disabled, so SaveReport then does nothing.
            Setting = setting ?? new CompoundDocumentStorageSetting();

            _parserProvider = new ParserProvider(saveInfoParserManager);
            // Without a file content parser manager, a new default one is used.
            _fileProvider = new FileProvider(fileContentParserManager ?? new FileContentParserManager());
            _referenceProvider = new ReferenceProvider(ReferenceManager);

            // The state manager may be null here and is handed on unchanged.
            DocumentStateProvider = new DocumentStateProvider<TModel>(documentStateManager);
        }

        /// <summary>
        /// 执行保存后更新基准文档。将最后一次保存的文档应用为基准
        /// </summary>
        public void UpdateBaseDocument()
        {
            // Delta saves compare against the base model and base document in the state provider.
            // TrySaveDeltaInner falls back to a full build while no base document exists, so delta
            // saving only takes effect after this has been called following a save.
            DocumentStateProvider.UpdateBaseDocument();
        }

        /// <summary>
        /// 从指定对象获取复合文件中的数据
        /// </summary>
        /// <exception cref="BadDocumentException">指定的文档已经损坏</exception>
        /// <exception cref="IncompleteDocumentException">指定的文档丢失关键内容</exception>
        /// <exception cref="UnknowDocumentVersionException">指定的文档版本不受支持</exception>
        /// <exception cref="DocumentFormatException">指定的文档不符合格式规范</exception>
        /// <param name="target">文档存放的目标位置</param>
        /// <returns>重建后的对象</returns>
        public TModel Open(TTarget target)
        {
            // Checks run in a fixed order: legality, then version, then loading. Each failure
            // throws before any state of this instance changes.
            if (!DocumentAdapter.IsLegal(target))
            {
                throw new BadDocumentException();
            }

            if (!DocumentAdapter.TryGetVersion(target, out var version))
            {
                // The exception carries whatever version TryGetVersion produced, even though that
                // version was rejected.
                throw new UnknowDocumentVersionException
                {
                    Version = version
                };
            }

            if (!DocumentAdapter.TryLoad(target, out var document))
            {
                throw new IncompleteDocumentException();
            }

            // State is assigned before the model is read. If a DocumentFormatException follows,
            // the storage still points at this document and target, and Saved is true.
            CurrentDocument = document;
            // The version from the adapter replaces any version the loaded document holds.
            CurrentDocument.Version = version;
            Target = target;

            var model = DocumentReader.Read<TModel>(CurrentDocument, _parserProvider, _referenceProvider, _fileProvider, out var logger);

            // Keeps the read save info so that later Save calls can restore its creation fields.
            DocumentInfo = model.Document;

            var warningExs = logger.WarningExceptions;
            var exceptions = logger.Errors;
            // Open fails on warnings as well as errors, whereas the save methods check errors
            // only. The read model travels inside the exception, so callers can still use it.
            if (!warningExs.Any() && !exceptions.Any())//无警告及报错
            {
                (logger as CompoundDocumentLogger)?.Dispose();
                return model;
            }

            SaveReport(logger);

            (logger as CompoundDocumentLogger)?.Dispose();

            throw new DocumentFormatException(model, warningExs, exceptions);
        }

        /// <summary>
        /// 将目标保存在指定对象中
        /// </summary>
        /// <exception cref="DocumentFormatException">构建文档过程中发生格式错误</exception>
        /// <param name="model">指定需要保存的对象</param>
        /// <param name="target">文档存放的目标位置</param>
        public void SaveAs(TModel model, TTarget target)
        {
            // isNew is true here, so the creation fields in the model's save info stay as the
            // caller set them.
            OnSaving(model.Document, true);
            Target = target;
            // CurrentDocument and Target change before the error check. After a failed build they
            // therefore hold the unsaved document and the new target.
            CurrentDocument = Build(model, out var logger);
            DocumentInfo = model.Document;
            var exceptions = logger.Errors;
            if (!exceptions.Any())
            {
                // The two-argument adapter call writes the whole document to the target.
                DocumentAdapter.Save(CurrentDocument, target);
                (logger as CompoundDocumentLogger)?.Dispose();
                return;
            }

            SaveReport(logger);

            (logger as CompoundDocumentLogger)?.Dispose();
            throw new DocumentFormatException(exceptions);
        }

        /// <summary>
        /// 将目标保存在指定对象中
        /// 文档差分增量版本保存。第一次保存为完全保存，随后如果有增量数据可使用差分方式保存，否者以完全保存方式进行
        /// </summary>
        /// <param name="model">指定需要保存的对象</param>
        /// <param name="target">文档存放的目标位置</param>
        public void SaveAsDelta(TModel model, TTarget target)
        {
            OnSaving(model.Document, true);
            Target = target;
            // A delta save is tried only when SupportsDelta is set, and TrySaveDeltaAs writes to
            // Target, which was just set to target. Any false result, including a missing base
            // model or base document, leads to the full build below.
            if (!SupportsDelta || !TrySaveDeltaAs(model, DocumentStateProvider.GetBaseModel(), target))
            {
                CurrentDocument = Build(model, out var logger);
                DocumentInfo = model.Document;

                // Like SaveAs, this path disposes the logger.
                if (!logger.Errors.Any())
                {
                    DocumentAdapter.Save(CurrentDocument, target);
                    (logger as CompoundDocumentLogger)?.Dispose();
                    return;
                }

                SaveReport(logger);

                // Errors are read before the logger is disposed and are then passed to the
                // exception.
                var errors = logger.Errors;
                (logger as CompoundDocumentLogger)?.Dispose();
                throw new DocumentFormatException(errors);
            }
        }

        /// <summary>
        /// 将目标保存在之前保存的默认目标中
        /// </summary>
        /// <exception cref="DocumentFormatException">构建文档过程中发生格式错误</exception>
        /// <param name="model">指定需要保存的对象</param>
        public void Save(TModel model)
        {
            // Saved means CurrentDocument is non-null, which requires a prior Open or save. After
            // New, this throws.
            if (!Saved)
                throw new InvalidOperationException("文件未保存，请调用SaveAs方法");

            OnSaving(model.Document, false);

            // The document is built into a local so the adapter receives both the previous and the
            // new document. CurrentDocument changes only after the write.
            var document = Build(model, out var logger);
            var exceptions = logger.Errors;
            if (!exceptions.Any())
            {
                // The three-argument adapter call receives the previous document along with the
                // new one for the stored Target.
                DocumentAdapter.Save(CurrentDocument, Target, document);
                CurrentDocument = document;
                (logger as CompoundDocumentLogger)?.Dispose();
                return;
            }

            SaveReport(logger);

            (logger as CompoundDocumentLogger)?.Dispose();
            throw new DocumentFormatException(exceptions);
        }

        /// <summary>
        /// 将目标保存在之前保存的默认目标中
        /// 文档差分增量版本保存。第一次保存为完全保存，随后如果有增量数据可使用差分方式保存，否者以完全保存方式进行
        /// </summary>
        /// <exception cref="DocumentFormatException">构建文档过程中发生格式错误</exception>
        /// <param name="model">指定需要保存的对象</param>
        public void SaveDelta(TModel model)
        {
            if (!Saved)
                throw new InvalidOperationException("文件未保存，请调用SaveAs方法");

            OnSaving(model.Document, false);

            // Follows the same fallback rule as SaveAsDelta, but both the delta write and the full
            // write go to the stored Target, with the previous document passed along.
            if (!SupportsDelta || !TrySaveDelta(model, DocumentStateProvider.GetBaseModel()))
            {
                var document = Build(model, out var logger);
                if (!logger.Errors.Any())
                {
                    DocumentAdapter.Save(CurrentDocument, Target, document);
                    CurrentDocument = document;
                    (logger as CompoundDocumentLogger)?.Dispose();
                    return;
                }

                SaveReport(logger);

                var errors = logger.Errors;
                (logger as CompoundDocumentLogger)?.Dispose();
                throw new DocumentFormatException(errors);
            }
        }


        /// <summary>
        /// 创建新文档。
        /// 清空<see cref="Saved"/>，<see cref="ReferenceManager"/>内容。
        /// </summary>
        public void New()
        {
            // After New, Saved is false and Hash is null, so Save and SaveDelta throw until SaveAs
            // is used.
            CurrentDocument = null;
            DocumentInfo = null;
            // Removes every reference entry, not only the counters as Reset does.
            ReferenceManager.Clear();
            Target = default;
        }
        #endregion

        #region ProtectedMethods

        /// <summary>
        /// isNew is true for SaveAs and SaveAsDelta and false for Save and SaveDelta. For new saves
        /// the base implementation does nothing.
        /// </summary>
        protected virtual void OnSaving(CompoundDocumentSaveInfo documentInfo, bool isNew)
        {
            if (!isNew)
            {
                //For External storage models, incomplete data may be stored in SaveInfo. To fix this, some properties from DocumentInfo are restored.
                if (DocumentInfo != null)
                {
                    // Example: a file opened with Creator "A" and later saved after the model set
                    // Creator "B" is written with Creator "A". The same holds for the other three
                    // creation fields, while the modification fields keep the model's values.
                    documentInfo.Creator = DocumentInfo.Creator;
                    documentInfo.CreatedAppVersion = DocumentInfo.CreatedAppVersion;
                    documentInfo.CreatedDateTime = DocumentInfo.CreatedDateTime;
                    documentInfo.CreatedDocumentVersion = DocumentInfo.CreatedDocumentVersion;
                }
            }
        }

        #endregion

        private void SaveReport(IStorageLogger logger)
        {
            // A report is written to Setting.ReportPath only when Setting.ReportEnable is true.
            if (Setting.ReportEnable) logger.SaveReport(Setting.ReportPath);
        }

        /// <summary>
        /// 将对象内容保存在<see cref="CompoundDocument"/>中
        /// </summary>
        protected CompoundDocument Build(TModel model, out IStorageLogger logger)
        {
            // Performs a full build into Setting.CachePath. The build resets the reference
            // counters, so references are recounted from this model.
            return DocumentBuilder.Build(model, _parserProvider, _referenceProvider, _fileProvider, Setting.CachePath, out logger);
        }

        private bool TrySaveDelta(TModel model, TModel originModel)
        {
            if (TrySaveDeltaInner(model, originModel, out var document))
            {
                // Like Save, this passes the previous and the new document to the adapter and
                // updates CurrentDocument after writing.
                DocumentAdapter.Save(CurrentDocument, Target, document);
                CurrentDocument = document;
                return true;
            }

            return false;
        }

        private bool TrySaveDeltaAs(TModel model, TModel originModel, TTarget target)
        {
            if (TrySaveDeltaInner(model, originModel, out var document))
            {
                CurrentDocument = document;
                // Like SaveAs, this writes the whole document with the two-argument call, here
                // after CurrentDocument has been updated.
                DocumentAdapter.Save(CurrentDocument, Target);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false, leaving document null, in four cases: either model is null, no base
        /// document exists, no updated node is produced, or the node cannot be turned into a
        /// document. Every false result makes the caller do a full build.
        /// </summary>
        private bool TrySaveDeltaInner(TModel model, TModel originModel,
            out CompoundDocument document)
        {
            document = null;
            if (model is null || originModel is null)
                return false;
            if (DocumentStateProvider.BaseDocument is null)
                return false;
            // DeltaSaveUtils compares the model with the base model and the base document, and
            // yields the storable node to write plus the metadata for it.
            var (node, updatedMetadata) = DeltaSaveUtils.BuildUpdatedNode(
                model, originModel, DocumentStateProvider.BaseDocument, _parserProvider,
                _referenceProvider, _fileProvider);

            //存储BaseCompondDocument内容，通过对比方式知道存储什么内容，忽略什么内容，复制什么部分内容。
            if (node is null)
            {
                return false;
            }

            //转存
            document = DocumentBuilder.BuildDocumentFromStorableNode(model, node, _parserProvider,
                _referenceProvider, _fileProvider, Setting.CachePath, updatedMetadata);
            if (document is not null)
            {
                return true;
            }
            return false;
        }
    }
}
