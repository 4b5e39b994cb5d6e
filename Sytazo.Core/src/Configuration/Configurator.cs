/*
 * Keeps key=value settings in memory, loads them once from a text file and writes them back whole
 * on save. Get and Set work on the dictionary under a lock. SaveAsync removes empty values and
 * builds the text under that same lock, then writes the file on a pool thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Sytazo.Configuration
{
    /// <summary>
    /// 配置器：读写保存在一个文本文件中的配置项，每行一项，格式为“键=值”。
    /// </summary>
    public class Configurator
    {
        private readonly string _filePath;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <param name="filePath">配置文件的路径；文件不存在时从空配置开始。</param>
        public Configurator(string filePath)
        {
            _filePath = filePath;
            if (!File.Exists(filePath)) return;
            foreach (var line in File.ReadAllLines(filePath))
            {
                var index = line.IndexOf('=');
                // index > 0 skips lines with no '=' and lines that start with '='. The value keeps
                // everything after the first '=', so "a=b=c" gives key "a" and value "b=c". A
                // later duplicate key wins.
                if (index > 0)
                {
                    _values[line.Substring(0, index)] = line.Substring(index + 1);
                }
            }
        }

        /// <summary>
        /// 返回配置项的值；配置项不存在时返回 <paramref name="defaultValue"/>。
        /// </summary>
        public string Get(string key, string defaultValue)
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// 设置配置项的值。空字符串或 null 将该项标记为脏项，在 <see cref="SaveAsync()"/> 后删除。
        /// </summary>
        public void Set(string key, string value)
        {
            lock (_values)
            {
                _values[key] = value;
            }
        }

        /// <summary>
        /// 把配置写入文件，并删除值为空的配置项。
        /// </summary>
        public Task SaveAsync()
        {
            string text;
            lock (_values)
            {
                foreach (var key in _values.Where(x => string.IsNullOrEmpty(x.Value)).Select(x => x.Key).ToList())
                {
                    _values.Remove(key);
                }

                text = string.Concat(_values.Select(x => x.Key + "=" + x.Value + Environment.NewLine));
            }

            // The write runs after the lock is released, so Set calls made during it only reach
            // the file on the next save.
            return Task.Run(() => File.WriteAllText(_filePath, text));
        }
    }
}
