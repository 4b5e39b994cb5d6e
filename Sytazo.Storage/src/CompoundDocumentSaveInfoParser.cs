/*
 * Converts between text, a tree of StorableNode objects and SaveInfo objects, in both directions.
 * To read, Parse calls the abstract ParseValue, runs the root interceptor hook, then ParseNode,
 * which recursively maps child nodes onto SaveInfo members. Each member is filled through a node
 * parser from the factory, member converters, a base-type conversion or its default value;
 * leftover children become extensions or unknown properties. To write, Deparse calls DeparseNode,
 * then the abstract DeparseValue, and records type metadata in the metadata manager so a later
 * read can rebuild unregistered types through their fallback type. IsRuntime and IsKeepEmptyArray
 * decide which members are read or written.
 */
using Sytazo.ComponentModel;
using Sytazo.Storage.AdvancedSaveInfos;
using Sytazo.Storage.NodeParsers;
using Sytazo.Storage.PropertyParse;
using Sytazo.Storage.Standard;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Sytazo.Storage
{
    /// <summary>
    /// 复合文档解析器（不支持异步方式解析对象）
    /// </summary>
    public abstract class CompoundDocumentSaveInfoParser : ISaveInfoMetadataParser
    {
        #region 只读字段

        private readonly StorableNodeParserFactory _nodeParserFactory;

        private readonly ISaveInfoManager _saveInfoManager;
        /// <summary>
        /// Filled by DeparseNode and read by TryGetSaveInfo; entries stay across calls until
        /// ResetMetadataManager or LoadMetadata clears them.
        /// </summary>
        private readonly SaveInfoMetadataManager _metadataManager = new();
        private IReferenceManager _referenceManager;
        private IStorageLogger _logger;

        /// <summary>
        /// Node names the interceptor asked to see, set fresh on every Parse; a direct ParseNode
        /// call without Parse uses whatever the last Parse left here.
        /// </summary>
        private HashSet<string> _interceptorNodeNames;

        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="saveInfoManager">储存工厂管理器</param>
        protected CompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager)
            : this(saveInfoManager, null)
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="referenceManager">引用管理器</param>
        /// <param name="saveInfoManager">储存工厂管理器</param>
        protected CompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager, IReferenceManager referenceManager)
            : this(saveInfoManager, referenceManager, new CompoundDocumentLogger())
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="referenceManager">引用管理器</param>
        /// <param name="saveInfoManager">储存工厂管理器</param>
        protected CompoundDocumentSaveInfoParser(ISaveInfoManager saveInfoManager, IReferenceManager referenceManager,
            IStorageLogger logger)
        {
            _saveInfoManager = saveInfoManager;
            _referenceManager = referenceManager;
            _logger = logger;

            IsRuntime = false;

            // The reference manager is passed as a lambda, so the factory sees a manager set later
            // through SetReferenceManager; the logger is passed as the current object, so a later
            // SetLogger does not reach the factory.
            _nodeParserFactory = new StorableNodeParserFactory(saveInfoManager, () => _referenceManager, this,
                _logger);
        }

        #endregion

        #region 公开属性

        /// <summary>
        /// Read on every Parse and node lookup, so it must be set at construction; without it no
        /// interceptor hook runs.
        /// </summary>
        public IDocumentSaveInfoParserInterceptor Interceptor { get; init; }

        protected IStorageLogger Logger => _logger;

        /// <summary>
        /// 当前的工作模式
        /// </summary>
        public bool IsRuntime { get; set; }

        /// <summary>
        /// 当前的数组模式
        /// </summary>
        /// <remarks>为 true 时，将不丢弃空数组</remarks>
        public bool IsKeepEmptyArray { get; set; }

        #endregion

        #region 公开方法

        internal StorableNodeParserFactory NodeParserFactory => _nodeParserFactory;

        /// <summary>
        /// Also reaches the node parsers, because the factory reads this field through the lambda
        /// given in the constructor.
        /// </summary>
        public void SetReferenceManager(IReferenceManager referenceManager)
        {
            _referenceManager = referenceManager;
        }

        public void SetLogger(IStorageLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// 解析文档（内存）
        /// </summary>
        /// <param name="text">文本</param>
        /// <returns>解析得到的类</returns>
        public SaveInfo Parse(string text)
        {
            // Any exception from ParseValue, the root interceptor or ParseNode is logged as a
            // bad-file error that carries the raw text, and the method returns null instead of
            // throwing.
            try
            {
                var rootNode = ParseValue(text);
                InvokeInterceptorForRoot(rootNode);
                return ParseNode(rootNode);
            }
            catch (Exception e)
            {
                _logger.Error(new BadStorageFileException
                {
                    Content = text,
                    Info = e.Message
                });
            }

            return null;
        }

        /// <summary>
        /// 解析复合字符串的值部分
        /// </summary>
        /// <param name="value">值部分</param>
        /// <returns>复合字符串</returns>
        public abstract StorableNode ParseValue(string value);

        /// <summary>
        /// 解析复合字符串文档结构（内存）
        /// </summary>
        /// <param name="currentNode">当前节点</param>
        public SaveInfo ParseNode(StorableNode currentNode)
        {
            return ParseNode(currentNode, null);
        }

        /// <summary>
        /// 重置元数据管理器
        /// </summary>
        public void ResetMetadataManager()
        {
            _metadataManager.Reset();
        }

        public List<MetadataSaveInfo> GetMetadata()
        {
            return _metadataManager.GetSaveInfoMetadata();
        }

        /// <summary>
        /// Replaces the current metadata rather than merging, so entries from earlier deparsing are
        /// lost.
        /// </summary>
        public void LoadMetadata(IList<MetadataSaveInfo> metadata)
        {
            _metadataManager.Reset();
            _metadataManager.AddRange(metadata);
        }

        /// <summary>
        /// 将元素信息转换为复合字符串
        /// </summary>
        public string Deparse<T>(T saveInfo) where T : SaveInfo
        {
            // Failures are logged as unknown storage errors and turned into an empty string
            // instead of an exception.
            try
            {
                var rootNode = DeparseNode(saveInfo);
                return DeparseValue(rootNode);
            }
            catch (Exception e)
            {
                _logger.Error(new UnknowStorageException(e.Message, e));
            }

            return string.Empty;
        }

        #endregion

        #region 保护方法

        /// <summary>
        /// 根据复合字符串节点，创建对应的元素信息
        /// </summary>
        /// <param name="currentNode">当前节点</param>
        /// <param name="givenPropertyType">外部提供的属性类型</param>
        /// <returns>储存类型实例</returns>
        public SaveInfo ParseNode(StorableNode currentNode, Type givenPropertyType)
        {
            // A null node gives a null result; the debugger breaks only when debug mode is on and
            // a debugger is attached.
            if (currentNode == null)
            {
                if (DebuggingProperties.IsDebug && Debugger.IsAttached) Debugger.Break();
                return null;
            }

            //1、根据根节点名称 名称找到根元素
            if (TryGetSaveInfo(currentNode, out var saveInfo) == false)
            {
                // TryGetSaveInfo has already logged the unknown name, so this node and all its
                // children are skipped.
                return null;
            }

            //节点字典
            var nameNodes = new Dictionary<string, StorableNode>();

            // Only the first child with a given name is kept; with children A, B, A the dictionary
            // holds the first A and B, and the second A is dropped without any log.
            foreach (var childNode in currentNode.Children.Where(childNode => !nameNodes.ContainsKey(childNode.Name)))
            {
                nameNodes.Add(childNode.Name, childNode);
            }

            //从未被解析的节点开始算起
            var unusedNodes = nameNodes.Values.ToList();

            //状态查询封装
            foreach (var saveInfoMember in saveInfo.GetAllMembers().Select(x => x.GetSaveInfoMemberCache()))
            {
                //如果属性名字不存在于节点上，则使用默认属性、从属性名获取，并尝试添加新的属性
                if (!(nameNodes.TryGetValue(saveInfoMember.Name, out var prevNode) ||
                      saveInfoMember.Aliases.Any(alias => nameNodes.TryGetValue(alias, out prevNode))))
                {
                    // Reached when neither the member name nor any alias matched a child. A
                    // non-null default is converted to the property type (a default of "5" on an
                    // int member becomes 5); if that conversion fails, only a warning is logged
                    // and the member keeps its current value.
                    var defaultValue = saveInfoMember.DefaultValue;
                    //使用默认值
                    if (defaultValue != null)
                    {
                        //尝试转化一下数据类型
                        try
                        {
                            defaultValue = Convert.ChangeType(defaultValue, saveInfoMember.PropertyType);
                            saveInfoMember.SetValue(saveInfo, defaultValue);
                        }
                        catch (Exception ex)
                        {
                            _logger.Warning(ex.Message);
                        }
                    }

                    continue;
                }

                //属性类型是当前属性，那么就从中去掉
                unusedNodes.Remove(prevNode);


                //会引起异常或者随机读取错误的操作

                var successParser = false;
                // A given type replaces the declared type for every member of this SaveInfo, not
                // just one.
                var propertyType = givenPropertyType ?? saveInfoMember.PropertyType;
                // Only the first parser the factory yields is ever used, because the try and every
                // catch end in break; successParser just records whether any parser existed.
                foreach (var parser in _nodeParserFactory.SelectCanParse(propertyType))
                {
                    successParser = true;

                    object propertyValue = null;

                    try
                    {
                        // 尝试加载属性数据
                        propertyValue =
                            parser.Parse(prevNode, propertyType,
                                saveInfoMember);

                        //处理解析失败(解析不能出现 null,因为需要统一解析器返回的结果)
                        if (propertyValue == null)
                        {
                            //不能解析的节点，填充到SaveInfo内部的未知节点列表里面
                            saveInfo.UnknownProperties.Add(prevNode);
                            // A null result counts as a failure: the node is kept in
                            // UnknownProperties and the member is not assigned.
                            _logger.Warning($"解析失败：{saveInfo.GetType().Name}.{saveInfoMember.Name}, 返回值为空");
                        }
                        else
                        {
                            _logger.Info(
                                $"解析成功：{saveInfo.GetType().Name}.{saveInfoMember.Name}");
                        }

                        break;
                    }
                    catch (UnknownStorageNodeException e)
                    {
                        _logger.Warning(e.Message);
                        break;
                    }
                    catch (StorageNoteFormatException e)
                    {
                        // On a format error the member converters are tried in order, and the
                        // first result whose runtime type exactly equals the declared property
                        // type is taken.
                        var converted = false;
                        // 尝试普通字符串转化器
                        foreach (var converter in GetConverters(saveInfoMember, _logger))
                            try
                            {
                                propertyValue = converter.Convert(prevNode);
                                if (propertyValue != null && saveInfoMember.PropertyType == propertyValue.GetType())
                                {
                                    converted = true;
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                _logger.Warning(e.Message);
                                // A converter exception is rethrown after logging the original
                                // format message, so it leaves ParseNode and, under Parse, is
                                // logged there as a bad file.
                                throw;
                            }

                        if (!converted)
                        {
                            // No converter produced a matching value, so it is cleared and the
                            // finally block assigns nothing.
                            propertyValue = null;
                            _logger.Warning(e.Message);
                        }

                        break;
                    }
                    catch (ReferenceMissingException exception)
                    {
                        _logger.Error(exception);
                        break;
                    }
                    catch (Exception e)
                    {
                        _logger.Error(new UnknowStorageException(
                            $"解析出错：{saveInfo.GetType().Name}.{saveInfoMember.Name}，错误为{e}", e));
                        if (DebuggingProperties.IsDebug && Debugger.IsAttached) Debugger.Break();
                        break;
                    }
                    finally
                    {
                        // Runs after every branch above, including break, and assigns whatever
                        // value the parse or converter path left. Runtime-only members are
                        // assigned only when the parser is in runtime mode.
                        if (propertyValue != null)
                        {
                            if (!IsRuntime)
                            {
                                if (!saveInfoMember.IsRuntime)
                                {
                                    saveInfoMember.SetValue(saveInfo, propertyValue);
                                }
                                else
                                {
                                    _logger.Info($"非 Runtime 工作模式下，不读取 Runtime 的属性 {saveInfoMember.Name}");
                                }
                            }
                            else
                            {
                                saveInfoMember.SetValue(saveInfo, propertyValue);
                            }
                        }
                    }
                }

                // The base-type fallback runs only when no parser existed, with the same runtime
                // filter as the finally block above.
                if (!successParser && (IsRuntime || !saveInfoMember.IsRuntime))
                {
                    try
                    {
                        //这些情况下，属性可能是基础类型，或者为 null
                        //将进行一次尝试，转换为基础类型
                        var baseTypeValue = BaseTypePropertyParser.Parse(propertyType, prevNode.StringValue,
                            prevNode.Value);
                        // A null conversion result clears the member instead of leaving its old
                        // value.
                        if (baseTypeValue == null)
                        {
                            saveInfoMember.SetValue(saveInfo, null);
                        }
                        else
                        {
                            //这里是基类类型，其类型不应该会抛出错误
                            baseTypeValue = saveInfoMember.EnsureInRange(baseTypeValue);
                            // The converted value is first passed through EnsureInRange, so a
                            // limited member receives the value that method returns.
                            saveInfoMember.SetValue(saveInfo, baseTypeValue);
                        }
                    }
                    catch (InvalidCastException e1)
                    {
                        // 兼容旧版本的数据，如果 SaveInfo 为回退的 Save Info 帮助类的话，那么就不需要警告
                        if (!saveInfo.IsFallbackSaveInfo)
                        {
                            // Fallback SaveInfos skip both the UnknownValues entry and the
                            // warning; for other SaveInfos the debugger break happens whenever a
                            // debugger is attached, even outside debug mode.
                            saveInfo.UnknownValues.Add(prevNode);
                            _logger.Warning(
                                $"格式转换错误：{saveInfo.GetType().Name}.{saveInfoMember.Name}，错误为{e1}");
                            if (Debugger.IsAttached) Debugger.Break();
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error(new UnknowStorageException(
                            $"解析错误：{saveInfo.GetType().Name}.{saveInfoMember.Name}，错误为{e}", e));
                    }
                }
            }

            // For a fallback SaveInfo, unmatched children are discarded instead of being kept as
            // extensions or unknowns.
            if (!saveInfo.IsFallbackSaveInfo)
            {
                //处理未知的子节点，这里的子节点可能是可扩展节点，或者本来是子属性，但是信息已经被修改了，就作为未知处理
                foreach (var childNode in unusedNodes)
                {
                    // A leftover child with a registered name is parsed recursively, without any
                    // given type, and added to Extensions. A child with an unregistered name is
                    // kept as an unknown property and logged with its metadata.
                    if (!_saveInfoManager.TryGet(childNode.Name, out var childProperty))
                    {
                        saveInfo.UnknownProperties.Add(childNode);
                        _logger.Warning(new UnknownStorageNodeException(childNode.Name, childNode)
                        {
                            SaveInfoMetadata = childNode.GetAdvancedSaveInfoMetadata(this)
                        });
                    }
                    else
                    {
                        //如果子对象存在，那么采取解析子对象的行为
                        var child = ParseNode(childNode);
                        if (child != null)
                        {
                            saveInfo.Extensions.Add(child);
                        }
                    }
                }
            }

            //继承原节点的属性
            currentNode.DeltaSaveTerminalNode = !saveInfo.GetSaveInfoSubPropertyDeltaSaveEnable();


            // 为节点添加唯一的序列码(如果可用的话)
            var uniqueIdentifyMemberName = saveInfo.GetSaveInfoUniqueIdentifyMemberName();
            if (!string.IsNullOrWhiteSpace(uniqueIdentifyMemberName))
            {
                // The unique key is read from the child named by the SaveInfo; a missing or blank
                // value leaves InternalKey untouched, and unlike DeparseNode, InternalKeyName is
                // not set.
                var uniqueKey = currentNode.GetChildValue(uniqueIdentifyMemberName, "");
                if (!string.IsNullOrWhiteSpace(uniqueKey))
                {
                    currentNode.InternalKey = uniqueKey;
                }
            }

            return saveInfo;
        }

        /// <summary>
        /// 尝试从字符串节点中，获取 SaveInfo 类型
        /// </summary>
        private bool TryGetSaveInfo(StorableNode currentNode, out SaveInfo saveInfo)
        {
            // An unregistered node name is logged as an error even when the fallback below
            // recovers the object.
            if (!_saveInfoManager.TryGet(currentNode.Name, out saveInfo))
            {
                //记录并忽略该错误
                _logger.Error(new UnknownStorageNodeException(currentNode.Name, currentNode)
                {
                    SaveInfoMetadata = currentNode.GetAdvancedSaveInfoMetadata(this)
                });

                // Metadata comes from an earlier DeparseNode or LoadMetadata. The fallback type
                // name is resolved through the same manager, and the recovered instance keeps the
                // original metadata so that DeparseNode can record it again instead of writing the
                // object.
                if (_metadataManager.TryGetMetadataSaveInfo(currentNode.Name,
                        out var metadataSaveInfo))
                {
                    if (!string.IsNullOrWhiteSpace(metadataSaveInfo.FallbackType) &&
                        _saveInfoManager.TryGet(metadataSaveInfo.FallbackType,
                            out saveInfo))
                    {
                        // 通过这种方式恢复对象
                        saveInfo.SaveInfoMetadataName = metadataSaveInfo.Name;
                        saveInfo.SaveInfoMetadataFriendlyName = metadataSaveInfo.FriendlyName;
                        saveInfo.SaveInfoMetadataType = metadataSaveInfo.Type;
                        saveInfo.OriginMetadata = metadataSaveInfo;
                        saveInfo.IsFallbackSaveInfo = true;

                        // On both paths the interceptor sees the SaveInfo before any member has
                        // been filled.
                        InvokeInterceptor(currentNode, saveInfo);
                        return true;
                    }
                }

                // With no metadata entry, or a fallback type that is blank or unregistered, the
                // node cannot be read.
                return false;
            }

            InvokeInterceptor(currentNode, saveInfo);
            return true;
        }

        /// <summary>
        /// 解析复合字符串文档结构
        /// </summary>
        /// <param name="saveInfo">元素</param>
        public StorableNode DeparseNode(SaveInfo saveInfo)
        {
            //回退的 SaveInfo 节点无法进行序列化保存
            if (saveInfo.IsFallbackSaveInfo)
            {
                // A fallback SaveInfo is never written back; its original metadata is
                // re-registered, and the null result makes the extensions loop below drop it.
                if (saveInfo.OriginMetadata is MetadataSaveInfo metadataSaveInfo)
                {
                    _metadataManager.Add(metadataSaveInfo);
                }

                return null;
            }

            //1、获取节点名称
            var currentNodeName = saveInfo.GetSaveInfoContractName();
            // Every SaveInfo that is written also registers its type, fallback type and friendly
            // name, so a reader that lacks this type can restore it through the fallback.
            var node = new StorableNode
            {
                Name = currentNodeName
            };

            // 同步写元数据
            _metadataManager.Add(new MetadataSaveInfo(node.Name)
            {
                Type = saveInfo.GetSaveInfoType(),
                FallbackType = saveInfo.GetSaveInfoFallbackType(),
                FriendlyName = saveInfo.GetSaveInfoFriendlyName()
            });

            //2、遍历属性
            foreach (var saveInfoMember in saveInfo.GetMembers(IsRuntime))
            {
                var nodeName = saveInfoMember.GetSaveInfoMemberName();
                // Members come from GetMembers(IsRuntime). A null value writes no child at all, so
                // on reading the member takes its default value path.
                var objectValue = saveInfoMember.GetValue(saveInfo, BindingFlags.Default, null, null,
                    CultureInfo.InvariantCulture);
                if (objectValue == null)
                {
                    continue;
                }

                //默认不保存空的数组节点
                if (!IsKeepEmptyArray)
                {
                    // Only a true result skips the member; a null or false result keeps it.
                    var isEmptyArray = objectValue.IsEmptyArray();
                    if (isEmptyArray != null && isEmptyArray.Value)
                    {
                        continue;
                    }
                }

                /*!
                 * 解析不可能为 null.
                 */

                var deparse = false;
                // As in parsing, only the first parser the factory yields is tried, and each
                // outcome ends the loop.
                foreach (var parser in _nodeParserFactory.SelectCanDeparse(objectValue))
                {
                    deparse = true;
                    try
                    {
                        parser.Deparse(nodeName, objectValue, node, saveInfoMember);
                        _logger.Info(
                            $"解析成功：{saveInfo.GetType().Name}.{saveInfoMember.Name}");
                        break;
                    }
                    catch (UnknownStorageNodeException e)
                    {
                        _logger.Warning(e.Message);
                        break;
                    }
                    catch (StorageNoteFormatException e)
                    {
                        _logger.Warning(e.Message);
                        break;
                    }
                    catch (ReferenceMissingException exception)
                    {
                        _logger.Error(exception);
                        break;
                    }
                    catch (Exception e)
                    {
                        // Unexpected errors are only a warning here, while parsing logs them as
                        // errors.
                        _logger.Warning(
                            $"解析出错：{saveInfo.GetType().Name}.{saveInfoMember.Name}，错误为{e}");
                        if (Debugger.IsAttached) Debugger.Break();
                        break;
                    }
                }

                //默认的处理方式是当基础类来处理，大部分情况下，基类都能支持
                //开发者应当保证基础类的层次尽量浅，高阶类走 SaveInfo 自己的解析需求
                if (!deparse)
                {
                    // Nullable types are unwrapped so that enum values are stored by name: a
                    // Color? member holding Color.Red writes "Red". Other values are stored as the
                    // object itself.
                    var propertyType = saveInfoMember.GetSaveInfoMemberCache().PropertyType.IsNullable()
                        ? saveInfoMember.GetSaveInfoMemberCache().PropertyType.GetGenericArguments()[0]
                        : saveInfoMember.GetSaveInfoMemberCache().PropertyType;
                    var child = new StorableNode(nodeName)
                    {
                        Value = propertyType.IsEnum ? objectValue.ToString() : objectValue
                    };
                    node.AddChild(child);
                }
            }

            //extensions 节点
            foreach (var childProperty in saveInfo.Extensions)
            {
                if (childProperty == null) continue;

                var childNode = DeparseNode(childProperty);
                if (childNode != null)
                {
                    // The first SaveInfoExtensionAttribute on the extension whose TargetType
                    // matches this parent instance renames the written child; without such a match
                    // the contract name stays.
                    var upgradeName = childProperty.GetType().GetCustomAttributes<SaveInfoExtensionAttribute>()
                        .FirstOrDefault(attr => attr.TargetType.IsInstanceOfType(saveInfo))?.Name;

                    if (!string.IsNullOrEmpty(upgradeName))
                    {
                        childNode.Name = upgradeName;
                    }

                    node.AddChild(childNode);
                }
            }

            //如果含有未知节点，则必须加载这些节点
            node.AppendUnknownNode(saveInfo, this, _referenceManager);

            // The same delta flag that ParseNode sets on nodes it reads, so nodes written and read
            // back agree.
            node.DeltaSaveTerminalNode = !saveInfo.GetSaveInfoSubPropertyDeltaSaveEnable();

            var uniqueIdentifyMemberName = saveInfo.GetSaveInfoUniqueIdentifyMemberName();

            if (!string.IsNullOrWhiteSpace(uniqueIdentifyMemberName))
            {
                var uniqueKey = node.GetChildValue(uniqueIdentifyMemberName, "");
                if (!string.IsNullOrWhiteSpace(uniqueKey))
                {
                    node.InternalKey = uniqueKey;
                    // Both key and key name are recorded only when the named child has a non-blank
                    // value.
                    node.InternalKeyName = uniqueIdentifyMemberName;
                }
            }

            return node;
        }

        /// <summary>
        /// 解析复合字符串的值部分
        /// </summary>
        public abstract string DeparseValue(StorableNode node);


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static IEnumerable<ISaveInfoMemberConverter> GetConverters(SaveInfoPropertyCache saveInfoMember,
            IStorageLogger logger)
        {
            try
            {
                // If getting the converters fails, the failure is logged, each inner exception of
                // an AggregateException separately, and an empty sequence is returned, so the
                // format-error path simply finds no converter.
                return saveInfoMember.GetConverters();
            }
            catch (AggregateException ex)
            {
                foreach (var e in ex.InnerExceptions)
                {
                    logger.Warning($"{e.GetType().FullName}, {e.Message}");
                }
            }
            catch (Exception e)
            {
                logger.Warning($"{e.GetType().FullName}, {e.Message}");
            }

            return Array.Empty<ISaveInfoMemberConverter>();
        }

        /// <summary>
        /// Runs once per Parse, before any node is resolved; the names registered here decide which
        /// nodes later reach OnParsed.
        /// </summary>
        private void InvokeInterceptorForRoot(StorableNode rootNode)
        {
            var interceptor = Interceptor;
            if (interceptor != null)
            {
                var parsingRootContext = new ParserInterceptorParsingRootContext(rootNode);
                interceptor.OnRootParsed(parsingRootContext);
                _interceptorNodeNames = parsingRootContext.GetNodeNames();
            }
            else
            {
                // Clearing the names stops nodes from a previous Parse from being intercepted.
                _interceptorNodeNames = null;
            }
        }

        private void InvokeInterceptor(StorableNode node, SaveInfo saveInfo)
        {
            var interceptor = Interceptor;
            if (interceptor == null) return;

            var interceptorNodeNames = _interceptorNodeNames;

            if (interceptorNodeNames == null) return;
            // Only nodes whose names were registered at the root reach OnParsed; a duplicate
            // registration does no harm because the names are kept as a set.
            if (!interceptorNodeNames.Contains(node.Name)) return;

            var parserInterceptingCtx = new ParserInterceptorParsingContext(node, saveInfo);
            interceptor.OnParsed(parserInterceptingCtx);
        }

        #endregion
    }
}
