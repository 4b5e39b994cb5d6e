using System;

namespace Sytazo.Storage.Encryption
{
    /// <summary>
    /// Base64文本解析器保存信息。
    /// </summary>
    [SaveInfoContract("Base64Parser")]
    internal class Base64FileContentParserSaveInfo : FileContentParserSaveInfo
    {
        /// <summary>
        /// 构建 <see cref="Base64FileContentParserSaveInfo"/> 的新实例(默认构造函数，仅供存储反射使用。)。
        /// </summary>
        [Obsolete("默认构造函数，仅供存储反射使用。")]
        public Base64FileContentParserSaveInfo()
        {
        }

        /// <summary>
        /// 构建 <see cref="Base64FileContentParserSaveInfo"/> 的新实例。
        /// </summary>
        /// <param name="parserName">解析方案名称</param>
        public Base64FileContentParserSaveInfo(string parserName)
        {
            // Sets the inherited ParserName; the stored name is what selects this parsing scheme
            // when the record is read back.
            ParserName = parserName;
        }
    }
}
