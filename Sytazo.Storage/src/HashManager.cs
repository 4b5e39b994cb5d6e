/*
 * Caches MD5 hashes of files by path, paired with the file length so that a file whose size
 * changed is hashed again. A missing file gives an empty string and is not cached.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Sytazo.Storage
{
    public class HashManager
    {
        // 缓存Uri中存储的md5,防止来回读取
        private readonly ConcurrentDictionary<string, Tuple<long, string>> _pathTupleMapping =
            new ConcurrentDictionary<string, Tuple<long, string>>();


        public string GetHash(string filePath)
        {
            if (!File.Exists(filePath))
                return string.Empty;


            var fileLength = new FileInfo(filePath).Length;
            if (_pathTupleMapping.TryGetValue(filePath, out var value))
            {
                // Only the length is compared, so content changed without a change in size still
                // returns the stored hash.
                if (value.Item1 == fileLength)
                    return value.Item2;
                else
                    _pathTupleMapping.TryRemove(filePath, out value);
            }

            var md5 = Md5SecurityUtility.GetMd5HashFromFile(filePath);
            // TryAdd keeps an existing entry if another thread added one for this path first.
            _pathTupleMapping.TryAdd(filePath, new Tuple<long, string>(fileLength, md5));
            return md5;
        }
    }
}
