/*
 * Stores and reads WPF Vector, Point, Size and Rect values in a Configurator as text. Each type
 * has a getter that throws, a getter with a fallback value, and a setter. Setters format the value
 * with ToString using the invariant culture and hand the text to Configurator.Set. Getters fetch
 * text with Configurator.Get and turn it back with the type's static Parse. All fallback getters
 * follow one shape: read with an empty-string default, return early on null or empty text, then
 * parse inside a try that maps InvalidOperationException and FormatException to the fallback.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Sytazo.Configuration
{
    /// <summary>
    /// 为 <see cref="Configurator"/> 类提供对扩展值数据类型的支持。
    /// </summary>
    public static class ConfiguratorValueExtensions
    {
        #region 矢量的读取与存储
        /// <summary>
        /// 返回指定配置项中存储的矢量数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns>若该配置项存在，则返回存储在该配置项中的矢量信息；否则抛出异常。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Vector GetVector(this Configurator config, string key)
        {
            // There is no fallback here, so missing or malformed text surfaces as whatever
            // Vector.Parse throws for the text that Get returns.
            return Vector.Parse(config.Get(key, null));
        }
        /// <summary>
        /// 返回指定配置项中存储的矢量数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若配置项不存在则返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的矢量数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Vector GetVector(this Configurator config, string key, Vector defaultValue)
        {
            // String.Empty as the default sends a missing key into the same early-return branch as
            // a stored empty value, as long as Get hands back its default for a missing key.
            String s = config.Get(key, String.Empty);
            // IsNullOrEmpty also catches a null coming back from Get, so Parse is only reached
            // with non-empty text.
            if (String.IsNullOrEmpty(s))
            {
                return defaultValue;
            }
            // Only InvalidOperationException and FormatException become the fallback; any other
            // exception raised by Parse still reaches the caller.
            try
            {
                return Vector.Parse(s);
            }
            catch (InvalidOperationException)
            {
                return defaultValue;
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 将矢量数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的矢量数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetVector(this Configurator config, string key, Vector value)
        {
            // Invariant formatting separates the components with a comma and uses a dot for
            // decimals, so X 1.5 and Y -2 are stored as "1.5,-2", which Vector.Parse reads back.
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
        #endregion 
        #region 点的读取与存储
        /// <summary>
        /// 返回指定配置项中存储的点型数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns>若该配置项存在，则返回存储在该配置项中的点型信息；否则抛出异常。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Point GetPoint(this Configurator config, string key)
        {
            // This getter works like the throwing vector getter: missing or unparsable text is
            // reported through Point.Parse's exception.
            return Point.Parse(config.Get(key, null));
        }

        /// <summary>
        /// 返回指定配置项中存储的点型数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若配置项不存在则返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的点型数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Point GetVector(this Configurator config, string key, Point defaultValue)
        {
            // This overload returns a Point, and it is chosen over the Vector overload of the same
            // name because the defaultValue argument is a Point; otherwise it uses the guarded
            // pattern described above.
            String s = config.Get(key, String.Empty);
            if (String.IsNullOrEmpty(s))
            {
                return defaultValue;
            }
            try
            {
                return Point.Parse(s);
            }
            catch (InvalidOperationException)
            {
                return defaultValue;
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 将点型数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的点型数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetPoint(this Configurator config, string key, Point value)
        {
            // A point at X 3 and Y 4 is stored as "3,4", the comma-separated form Point.Parse
            // accepts.
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
        #region 大小的读取与存储
        /// <summary>
        /// 返回指定配置项中存储的大小数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns>若该配置项存在，则返回存储在该配置项中的大小信息；否则抛出异常。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Size GetSizet(this Configurator config, string key)
        {
            // Unlike the fallback reader, this getter lets any exception from Size.Parse
            // propagate, including one raised for missing text.
            return Size.Parse(config.Get(key, null));
        }

        /// <summary>
        /// 返回指定配置项中存储的大小数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若配置项不存在则返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的大小数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Size GetSize(this Configurator config, string key, Size defaultValue)
        {
            // The empty-string default and the IsNullOrEmpty check keep Size.Parse from ever
            // seeing empty text; a failed parse returns defaultValue.
            String s = config.Get(key, String.Empty);
            if (String.IsNullOrEmpty(s))
            {
                return defaultValue;
            }
            try
            {
                return Size.Parse(s);
            }
            catch (InvalidOperationException)
            {
                return defaultValue;
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 将大小数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的大小数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetSize(this Configurator config, string key, Size value)
        {
            // Width 800 and height 600 are stored as "800,600". An empty Size is written as
            // "Empty", which Size.Parse also accepts.
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
        #region 矩形的读取与存储

        /// <summary>
        /// 返回指定配置项中存储的矩形数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns>若该配置项存在，则返回存储在该配置项中的矩形信息；否则抛出异常。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Rect GetRect(this Configurator config, string key)
        {
            // Rect.Parse receives the stored text directly, so a missing or malformed entry
            // surfaces as an exception instead of a default.
            return Rect.Parse(config.Get(key, null));
        }

        /// <summary>
        /// 返回指定配置项中存储的矩形数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若配置项不存在则返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的矩形数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Rect GetRect(this Configurator config, string key, Rect defaultValue)
        {
            // The rectangle fallback uses the same steps as the other fallback getters: fetch with
            // an empty default, return the fallback on empty text, and turn the two caught parse
            // exceptions into the fallback.
            String s = config.Get(key, String.Empty);
            if (String.IsNullOrEmpty(s))
            {
                return defaultValue;
            }
            try
            {
                return Rect.Parse(s);
            }
            catch (InvalidOperationException)
            {
                return defaultValue;
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 将矩形数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的矩形数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetRect(this Configurator config, string key, Rect value)
        {
            // The four components are written in the order X, Y, Width, Height, so a rectangle at
            // (10, 20) that is 300 wide and 200 high is stored as "10,20,300,200".
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
