/*
 * Keeps a table from document version to node parser, so documents stored in older versions can
 * still be read, plus a current version and parser. The first parser added for a version stays for
 * that version, and the table is a plain Dictionary with no locking.
 */
using System.Collections.Generic;

namespace Sytazo.Storage
{
    internal class SaveInfoNodeParserManager
    {
        /// <summary>
        /// 考虑到结点解析器的版本一直在变化 为了程序能兼容老版本的文档 所以有此管理器来将实际存储的文档版本与 当前可以进行解析的解析器进行映射
        /// </summary>
        private readonly Dictionary<string, ISaveInfoNodeParser> _versionParserMapping = new Dictionary<string, ISaveInfoNodeParser>();

        /// <summary>
        /// Null until AddCurrentParser is first called, and with it CurrentParser.
        /// </summary>
        public string CurrentVersion { get; private set; }

        public ISaveInfoNodeParser CurrentParser { get; private set; }

        /// <summary>
        /// 增加当前结点解析器以及对应可识别的文档版本
        /// </summary>
        /// <param name="fileFormat">存储文档文件格式</param>
        /// <param name="version">可以进行解析的文档版本</param>
        /// <param name="parser">文档版本对应的解析器</param>
        public void AddParser(string fileFormat, string version, ISaveInfoNodeParser parser)
        {
            // For a version that is already present, the earlier parser stays and the new one is
            // dropped without an error. Keys compare ordinally and case-sensitively, and a null
            // version makes ContainsKey throw ArgumentNullException.
            if (_versionParserMapping.ContainsKey(version))
            {
                return;
            }
            _versionParserMapping.Add(version, parser);
        }

        public void AddCurrentParser(string fileFormat, string version, ISaveInfoNodeParser parser)
        {
            // CurrentVersion and CurrentParser are set even when the version was already
            // registered. Example: AddParser(f, "2", A) followed by AddCurrentParser(f, "2", B)
            // leaves TryGetParser("2") returning A while CurrentParser is B.
            AddParser(fileFormat, version, parser);

            CurrentVersion = version;
            CurrentParser = parser;
        }

        /// <summary>
        /// 获取文档版本对应的解析器
        /// </summary>
        /// <param name="version">要进行解析的文档版本</param>
        /// <param name="parser"> 传出的结点解析器</param>
        /// <returns>true 获取成功 false 获取失败</returns>
        public bool TryGetParser(string version, out ISaveInfoNodeParser parser) => _versionParserMapping.TryGetValue(version, out parser);
    }
}
