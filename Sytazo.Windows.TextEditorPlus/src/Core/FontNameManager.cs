/*
 * Picks the font name to render with: the user's font when it is non-blank and installed,
 * otherwise DefaultFontName's name.
 */
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Core
{
    /// <summary>
    /// 字体回退：没有安装的字体用默认字体渲染
    /// </summary>
    public class FontNameManager
    {
        /// <summary>
        /// 默认字体
        /// </summary>
        public FontName DefaultFontName { get; } = new FontName("微软雅黑");

        /// <summary>
        /// 获取用于渲染的字体名，用户字体没有安装时返回默认字体名
        /// </summary>
        public string GetFallbackFontName(string userFontName)
        {
            // Null, empty or whitespace names skip the install check and fall back.
            if (!string.IsNullOrWhiteSpace(userFontName) && TextContext.CheckFontFamilyInstalled(userFontName))
            {
                return userFontName;
            }

            return DefaultFontName.UserFontName;
        }
    }
}
