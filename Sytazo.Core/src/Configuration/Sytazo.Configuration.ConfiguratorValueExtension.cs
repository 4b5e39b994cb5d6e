using System;
using System.Globalization;
using System.Windows;

namespace Sytazo.Configuration
{
    /// <summary>
    /// 为 <see cref="Configurator"/> 类提供对标准值数据类型的支持。
    /// </summary>
    public static class ConfiguratorValueExtension
    {
        #region 字符串的读取与存储
        /// <summary>
        ///     返回指定配置项中存储的字符串数据；如果该配置项不存在，则返回空。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的字符串数据；否则返回空值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static string GetString(this Configurator config, string key)
        {
            // The null fallback means a missing key and a key stored as null both read as null
            // here.
            return config.Get(key, null);
        }

        /// <summary>
        ///     返回指定配置项中存储的字符串数据；如果该配置项不存在，则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若该配置项不存在返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的字符串数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static string GetString(this Configurator config, string key, string defaultValue)
        {
            return config.Get(key, defaultValue);
        }

        /// <summary>
        /// 将字符串数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的字符串值。如果设置为空字符串或 null 值，则此方法将指定配置项标记为脏项，并在调用 <see cref="Configurator.SaveAsync()"/> 后删除该值。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetString(this Configurator config, string key, string value)
        {
            config.Set(key, value);
        }
        #endregion
        #region 整数的读取与存储
        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Int32"/> 类型数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns><see cref="System.Int32"/> 配置项中的数据。</returns>
        /// <exception cref="System.ArgumentException">该配置项不存在。</exception>
        /// <exception cref="System.FormatException">格式无效。</exception>
        /// <exception cref="System.OverflowException">配置项中的数据溢出。</exception>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Int32 GetInt32(this Configurator config, string key)
        {
            // An absent key gives null to Parse, which throws ArgumentNullException. That type
            // derives from ArgumentException, so it matches the documented exception.
            return Int32.Parse(config.Get(key, null));
        }

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Int32"/> 类型数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若该配置项不存在返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的 <see cref="System.Int32"/> 类型数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Int32 GetInt32(this Configurator config, string key, Int32 defaultValue)
        {
            Int32 value;
            // Passing String.Empty instead of null as the fallback makes a missing key parse as
            // empty text. TryParse then fails and the default is returned. Text that is out of
            // range, such as "2147483648", also returns false here rather than throwing, so it
            // yields the default too.
            return Int32.TryParse(config.Get(key, String.Empty), out value) ? value : defaultValue;
        }

        /// <summary>
        /// 将 <see cref="System.Int32"/> 类型数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的 <see cref="System.Int32"/> 数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetInt32(this Configurator config, string key, Int32 value)
        {
            // Invariant culture keeps the stored text free of culture-specific signs and
            // separators, so -1234 is written as "-1234".
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Int64"/> 类型数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns><see cref="System.Int64"/> 配置项中的数据。</returns>
        /// <exception cref="System.ArgumentException">该配置项不存在。</exception>
        /// <exception cref="System.FormatException">格式无效。</exception>
        /// <exception cref="System.OverflowException">配置项中的数据溢出。</exception>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Int64 GetInt64(this Configurator config, string key)
        {
            return Int64.Parse(config.Get(key, null));
        }

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Int64"/> 类型数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若配置项不存在则返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的 <see cref="System.Int64"/> 类型数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Int64 GetInt64(this Configurator config, string key, Int64 defaultValue)
        {
            Int64 value;
            // Empty text from a missing key, or a value beyond the Int64 range, makes TryParse
            // return false, so the default is used.
            return Int64.TryParse(config.Get(key, String.Empty), out value) ? value : defaultValue;
        }

        /// <summary>
        /// 将 <see cref="System.Int64"/> 类型数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的 <see cref="System.Int64"/> 类型数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetInt64(this Configurator config, string key, Int64 value)
        {
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
        #region 字符的读取与存储
        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Char"/> 类型数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns><see cref="System.Char"/> 配置项中的数据。</returns>
        /// <exception cref="System.ArgumentException">该配置项不存在。</exception>
        /// <exception cref="System.FormatException">格式无效。</exception>
        /// <exception cref="System.OverflowException">配置项中的数据溢出。</exception>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Char GetChar(this Configurator config, string key)
        {
            // Char.Parse accepts exactly one character. "ab" and "" both throw FormatException.
            return Char.Parse(config.Get(key, null));
        }

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Char"/> 类型数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若配置项不存在则返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的 <see cref="System.Char"/> 类型数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Char GetChar(this Configurator config, string key, Char defaultValue)
        {
            Char value;
            // TryParse fails for text whose length is not exactly one, so "ab" and a missing key
            // both yield the default.
            return Char.TryParse(config.Get(key, String.Empty), out value) ? value : defaultValue;
        }

        /// <summary>
        /// 将 <see cref="System.Char"/> 类型数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的 <see cref="System.Char"/> 类型数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetChar(this Configurator config, string key, Char value)
        {
            // One char becomes a one-character string, which is the only length the readers
            // accept.
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
        #region 浮点数的读取与存储
        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Single"/> 类型数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns><see cref="System.Single"/> 配置项中的数据。</returns>
        /// <exception cref="System.ArgumentException">该配置项不存在。</exception>
        /// <exception cref="System.FormatException">格式无效。</exception>
        /// <exception cref="System.OverflowException">配置项中的数据溢出。</exception>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Single GetSingle(this Configurator config, string key)
        {
            return Single.Parse(config.Get(key, null), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Single"/> 类型数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若该配置项不存在返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的 <see cref="System.Single"/> 类型数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Single GetSingle(this Configurator config, string key, Single defaultValue)
        {
            Single value;
            // An empty string or an unparsable value makes TryParse return false and the default
            // is returned.
            return Single.TryParse(config.Get(key, String.Empty), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// 将 <see cref="System.Single"/> 类型数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的 <see cref="System.Single"/> 类型数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetSingle(this Configurator config, string key, Single value)
        {
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Double"/> 类型数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns><see cref="System.Double"/> 配置项中的数据。</returns>
        /// <exception cref="System.ArgumentException">该配置项不存在。</exception>
        /// <exception cref="System.FormatException">格式无效。</exception>
        /// <exception cref="System.OverflowException">配置项中的数据溢出。</exception>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Double GetDouble(this Configurator config, string key)
        {
            return ParseDouble(config.Get(key, null));
        }

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Double"/> 类型数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若配置项不存在则返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的 <see cref="System.Double"/> 类型数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Double GetDouble(this Configurator config, string key, Double defaultValue)
        {
            Double value;
            return TryParseDouble(config.Get(key, String.Empty), out value) ? value : defaultValue;
        }

        /// <summary>
        /// These are cached invariant spellings of the special values. SetDouble writes them the
        /// same way, as "NaN", "Infinity" and "-Infinity", and they are matched literally before
        /// the numeric parse runs.
        /// </summary>
        [Obsolete("同步读写配置的方法将于 2017年6月18日 删除；请在方法名称后加上 Async 替代。")]
        private static readonly String DoubleNaN = Double.NaN.ToString(CultureInfo.InvariantCulture);
        [Obsolete("同步读写配置的方法将于 2017年6月18日 删除；请在方法名称后加上 Async 替代。")]
        private static readonly String DoublePositiveInfinity = Double.PositiveInfinity.ToString(CultureInfo.InvariantCulture);
        [Obsolete("同步读写配置的方法将于 2017年6月18日 删除；请在方法名称后加上 Async 替代。")]
        private static readonly String DoubleNegativeInfinity = Double.NegativeInfinity.ToString(CultureInfo.InvariantCulture);

        [Obsolete("同步读写配置的方法将于 2017年6月18日 删除；请在方法名称后加上 Async 替代。")]
        private static Double ParseDouble(String s)
        {
            Double value;
            // Special values are tried first. Double.Parse only runs when the text is not one of
            // the cached spellings, and it throws FormatException or OverflowException as usual.
            return TryParseSpecialDouble(s, out value) ? value : Double.Parse(s, CultureInfo.InvariantCulture);
        }
        [Obsolete("同步读写配置的方法将于 2017年6月18日 删除；请在方法名称后加上 Async 替代。")]
        private static Boolean TryParseDouble(String s, out Double result)
        {
            // Short-circuit order matters here. If the special match succeeds, TryParse is never
            // called and cannot overwrite result.
            return TryParseSpecialDouble(s, out result) || Double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
        }

        [Obsolete("同步读写配置的方法将于 2017年6月18日 删除；请在方法名称后加上 Async 替代。")]
        private static Boolean TryParseSpecialDouble(String s, out Double result)
        {
            Boolean ret = true;
            Double v = 0.0d;
            // The comparison is exact and case-sensitive, so "nan" or " NaN" is not matched here
            // and falls through to the general parser.
            if (DoubleNaN.Equals(s))
            {
                v = Double.NaN;
            }
            else if (DoublePositiveInfinity.Equals(s))
            {
                v = Double.PositiveInfinity;
            }
            else if (DoubleNegativeInfinity.Equals(s))
            {
                v = Double.NegativeInfinity;
            }
            else
            {
                ret = false;
            }
            // An out parameter must be assigned on every path, so 0.0 is written when nothing
            // matched. Callers ignore it when false is returned.
            result = v;

            return ret;
        }
    

    /// <summary>
    /// 将 <see cref="System.Double"/> 类型数据存储在指定的配置项中；如果该配置项不存在则会创建它。
    /// </summary>
    /// <param name="config">配置器。</param>
    /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
    /// <param name="value">要存储的 <see cref="System.Double"/> 类型数据。</param>
    [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetDouble(this Configurator config, string key, Double value)
        {
            // Invariant culture writes the special values in the same spellings the cached strings
            // hold, so they read back through the literal match.
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
        #endregion

        #region 布尔值的读取与存储

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Boolean"/> 类型数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns><see cref="System.Boolean"/> 配置项中的数据。</returns>
        /// <exception cref="System.ArgumentException">该配置项不存在。</exception>
        /// <exception cref="System.FormatException">格式无效。</exception>
        /// <exception cref="System.OverflowException">配置项中的数据溢出。</exception>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Boolean GetBoolean(this Configurator config, string key)
        {
            return Boolean.Parse(config.Get(key, null));
        }

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Boolean"/> 类型数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若该配置项不存在返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的 <see cref="System.Boolean"/> 类型数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Boolean GetBoolean(this Configurator config, string key, Boolean defaultValue)
        {
            Boolean value;
            // Any text other than a true/false word, including a missing key, falls back to the
            // default.
            return Boolean.TryParse(config.Get(key, String.Empty), out value) ? value : defaultValue;
        }

        /// <summary>
        /// 将 <see cref="System.Boolean"/> 类型数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的 <see cref="System.Boolean"/> 类型数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetBoolean(this Configurator config, string key, Boolean value)
        {
            // Boolean.ToString gives "True" or "False". Boolean.Parse accepts these
            // case-insensitively.
            config.Set(key, value.ToString());
        }
        #endregion

        #region 十进制数的读取与存储
        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Decimal"/> 类型数据；如果该配置项不存在则抛出异常。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <returns><see cref="System.Decimal"/> 配置项中的数据。</returns>
        /// <exception cref="System.ArgumentException">该配置项不存在。</exception>
        /// <exception cref="System.FormatException">格式无效。</exception>
        /// <exception cref="System.OverflowException">配置项中的数据溢出。</exception>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Decimal GetDecimal(this Configurator config, string key)
        {
            return Decimal.Parse(config.Get(key, null), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 返回指定配置项中存储的 <see cref="System.Decimal"/> 类型数据；如果该配置项不存在则返回指定的默认值。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="defaultValue">若该配置项不存在返回的默认值。</param>
        /// <returns>若配置项存在，则返回该配置项中存储的 <see cref="System.Decimal"/> 类型数据；否则返回默认值。</returns>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 GetAsync<T> 替代。")]
        public static Decimal GetDecimal(this Configurator config, string key, Decimal defaultValue)
        {
            Decimal value;
            // A missing key gives empty text, which makes TryParse fail and return the default.
            return Decimal.TryParse(config.Get(key, String.Empty), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// 将 <see cref="System.Decimal"/> 类型数据存储在指定的配置项中；如果该配置项不存在则会创建它。
        /// </summary>
        /// <param name="config">配置器。</param>
        /// <param name="key">包含要读取和写入的配置数据的配置项的键。</param>
        /// <param name="value">要存储的 <see cref="System.Decimal"/> 类型数据。</param>
        [Obsolete("同步读写配置值的方法将于 2017年6月18日 删除；请使用 SetAsync<T> 替代。")]
        public static void SetDecimal(this Configurator config, string key, Decimal value)
        {
            // Invariant culture keeps the decimal separator a period, for example 1.5m is stored
            // as "1.5".
            config.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
