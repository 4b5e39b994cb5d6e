namespace Sytazo.Paint.Media
{
    /// <summary>
    /// 音频格式。
    /// </summary>
    public enum AudioFormats
    {
        /// <summary>
        /// 未知的格式
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// WAVE音频文件格式。
        /// </summary>
        WAVE = 1,

        /// <summary>
        /// MP3音频文件格式。
        /// </summary>
        MP3 = 2,

        /// <summary>
        /// MPEG2-Part1音频文件格式。
        /// </summary>
        MPEG = 3,

        /// <summary>
        /// Ogg音频文件格式。
        /// </summary>
        Ogg = 4,

        /// <summary>
        /// AIFF音频文件格式。
        /// </summary>
        AIFF = 5,

        /// <summary>
        /// WMA音频文件格式。
        /// </summary>
        WMA = 6,

        /// <summary>
        /// ADTS
        /// </summary>
        ADTS = 7,

        /// <summary>
        /// FLAC 音频格式
        /// </summary>
        FLAC = 8
    }
}
