/*
 * Describes the persisted form of a Flash element. The SaveInfoMember attributes give each
 * property a storage key, with a required source and declared defaults for the name and size.
 * Flash.GetSaveInfo fills these properties, and Flash.SetSaveInfo reads them back.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Uri = Sytazo.Storage.Standard.Uri;

namespace Sytazo.Paint.FlashPlayer
{
    /// <summary>
    /// Flash存储数据
    /// </summary>
    [SaveInfoContractAttribute("Flash", Description = "Flash")]
    public class FlashSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// Holds the source in reversed form, as produced by MediaUriAdapterFactory.ReverseAdaptUri
        /// in Flash.GetSaveInfo.
        /// </summary>
        private Uri _source;
        private string _flashName;
        private double _flashWidth;
        private double _flashHeight;

        /// <summary>
        /// Flash路径
        /// </summary>
        [SaveInfoMember("Source", IsRequired = true, Description = "路径")]
        public Uri Source
        {
            get => _source;
            set => _source = value;
        }

        /// <summary>
        /// Flash名称
        /// </summary>
        [SaveInfoMember("FlashName", DefaultValue = "", Description = "名称")]
        public string FlashName
        {
            get => _flashName;
            set => _flashName = value;
        }

        /// <summary>
        /// Flash宽度
        /// </summary>
        [SaveInfoMember("FlashWidth", DefaultValue = 99.0d, Description = "Flash宽度")]
        public double FlashWidth
        {
            // Flash.SetSaveInfo combines this value with FlashHeight to rebuild FlashSize.
            get => _flashWidth;
            set => _flashWidth = value;
        }

        /// <summary>
        /// Flash高度
        /// </summary>
        [SaveInfoMember("FlashHeight", DefaultValue = 99.0d, Description = "Flash高度")]
        public double FlashHeight
        {
            get => _flashHeight;
            set => _flashHeight = value;
        }
    }
}
