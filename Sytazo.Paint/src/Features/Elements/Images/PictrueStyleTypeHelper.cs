/*
 * Maps between PictureStyleType, PicturePresetStyleType and style strings by member name: each
 * value is turned into text and parsed into the target enum, and any name with no match falls back
 * to None.
 */
using System;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// 图片样式类型助手
    /// </summary>
    internal static class PictrueStyleTypeHelper
    {
        /// <summary>
        /// 转换
        /// </summary>
        public static PicturePresetStyleType Convert(PictureStyleType styleType)
        {
            PicturePresetStyleType reType;
            if (Enum.TryParse(styleType.ToString(), out reType))
            {
                return reType;
            }
            return PicturePresetStyleType.None;
        }
        /// <summary>
        /// 转换
        /// </summary>
        public static PictureStyleType Convert(PicturePresetStyleType presetStyleType)
        {
            PictureStyleType reType;
            if (Enum.TryParse(presetStyleType.ToString(), out reType))
            {
                return reType;
            }
            return PictureStyleType.None;
        }

        /// <summary>
        /// 转换 用于转换字符串版本的picture SelectStyleType 枚举没有 Color 1-32 类型
        /// </summary>
        public static PicturePresetStyleType Convert(string styleValue)
        {
            PicturePresetStyleType reType;
            // Enum.TryParse without ignoreCase is case-sensitive, so a differently cased name
            // returns None; a numeric string parses to that numeric value.
            if (Enum.TryParse(styleValue, out reType))
            {
                return reType;
            }
            return PicturePresetStyleType.None;
        }
    }
}
