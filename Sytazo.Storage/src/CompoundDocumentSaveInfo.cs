/*
 * Defines the document-level metadata that is saved under the fixed name RelativeFileName, along
 * with a date converter used to read it. Each property is mapped through SaveInfoMember. Only
 * DocumentVersion is marked required, and it alone carries an explicit JSON name. Both dates are
 * read with SafeIsoDateTimeConverter, so a date string the ISO parser rejects becomes the local
 * current time instead of failing the whole read. The creation fields keep their first-save values
 * because CompoundDocumentStorage.OnSaving copies them back from the last opened or saved info on
 * later saves.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Sytazo.Storage
{
    /// <summary>
    /// 描述文档文档信息
    /// </summary>
    [JsonObject(Id = RelativeFileName)]
    [SaveInfoContract(RelativeFileName)]
    public class CompoundDocumentSaveInfo : SaveInfo
    {
        /// <summary>
        /// This one name serves as the JSON object id, as the save info contract name, and as the
        /// Document member name in CompoundDocumentStorageModel.
        /// </summary>
        internal const string RelativeFileName = "Document";
        /// <summary>
        /// 文档名称
        /// </summary>
        [SaveInfoMember("Name")]
        public string Name { get; set; }

        /// <summary>
        /// 创建者
        /// </summary>
        [SaveInfoMember("Creator")]
        public string Creator { get; set; }

        /// <summary>
        /// 最后修改者
        /// </summary>
        [SaveInfoMember("LastModifiedBy")]
        public string LastModifiedBy { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        [JsonConverter(typeof(SafeIsoDateTimeConverter))]
        [SaveInfoMember("CreatedDateTime")]
        public DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        [JsonConverter(typeof(SafeIsoDateTimeConverter))]
        [SaveInfoMember("ModifiedDateTime")]
        public DateTime ModifiedDateTime { get; set; }

        /// <summary>
        /// 创建该文档的版本，在随后的保存中，该值不会变化，始终保持第一保存时使用的版本
        /// </summary>
        [SaveInfoMember("CreatedDocumentVersion")]
        public string CreatedDocumentVersion { get; set; }

        /// <summary>
        /// 当前文档使用的保存版本。在随后的保存中，始终随着保存时使用的版本变化而改变。
        /// </summary>
        [JsonProperty("DocumentVersion")]
        [SaveInfoMember("DocumentVersion", IsRequired = true)]
        public string DocumentVersion { get; set; }

        /// <summary>
        /// 创建该文档的应用程序版本，在随后的保存中，该值不会变化，始终保持第一保存时使用的版本
        /// </summary>
        [SaveInfoMember("CreatedAppVersion")]
        public string CreatedAppVersion { get; set; }

        /// <summary>
        /// 当前文档使用的保存版本。在随后的保存中，始终随着保存时使用的版本变化而改变。
        /// </summary>
        [SaveInfoMember("AppVersion")]
        public string AppVersion { get; set; }
    }

    /// <summary>
    /// 包含时区参数引起报错的转换器。
    /// 由于不同文件的存储时间信息会包含时区参数，进而引起报错。
    /// 当报错时，使用计算机当前时间作备用。
    /// </summary>
    internal class SafeIsoDateTimeConverter : IsoDateTimeConverter
    {
        /// <summary>
        /// 如果读取时期发生错误，则返回当前时间。
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (FormatException)
            {
                // Only FormatException is caught, so any other error from the base converter still
                // propagates. The fallback is local time, not UTC.
                return DateTime.Now;
            }
        }
    }
}
