/*
 * Tracks the external files a document references. Add identifies each file by a value derived
 * from its content hash and extension, and counts how often it is added. Reset zeroes those counts
 * before a build so they reflect only that build, while Clear removes the entries themselves.
 * TryGet and GetRelativePath map an id back to the file path and to its path inside the document,
 * trying custom rules before the default Resources folder. Subclasses can replace the hashing and
 * supply paths for unknown ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sytazo.Storage
{
    public abstract class TemplateReferenceManager : IReferenceManager
    {
        private readonly IList<ReferenceInfo> _references = new List<ReferenceInfo>();
        /// <summary>
        /// Rules are checked in insertion order, and the first matching predicate decides the
        /// relative path.
        /// </summary>
        private readonly IList<Tuple<Predicate<string>, Func<string, string>>> _rules = new List<Tuple<Predicate<string>, Func<string, string>>>();

        private readonly HashManager _hashManager = new HashManager();

        public virtual IList<ReferenceInfo> References => _references;

        public string FilePath => "Reference";

        public string TargetPath => "Resources";

        /// <summary>
        /// A missing file gives an empty hash, so Add returns an empty string and records nothing.
        /// </summary>
        public string Add(string absolutePath)
        {
            var hash = GetHash(absolutePath);
            if (string.IsNullOrEmpty(hash))
                return "";
            // Identical content with the same extension always yields the same id, whatever the
            // path.
            var referenceId = GetReferenceId(absolutePath, hash);

            var referenceInfo = _references.FirstOrDefault(r => string.Equals(r.ReferenceId, referenceId, StringComparison.Ordinal));
            // When id, hash and path all match, with the path compared ignoring case, only the
            // counter is raised.
            if (referenceInfo != null
                && string.Equals(referenceInfo.Hash, hash, StringComparison.Ordinal)
                && string.Equals(referenceInfo.AbsolutePath, absolutePath, StringComparison.OrdinalIgnoreCase))
            {
                referenceInfo.Counter++;
                return referenceId;
            }
            // The same id with a different path replaces the entry and carries its count forward.
            // Example: a.png is held with counter 2; adding b.png with identical bytes leaves one
            // entry, for b.png, with counter 3.
            var index = 0;
            if (referenceInfo != null)
            {
                index = referenceInfo.Counter;
                _references.Remove(referenceInfo);
            }
            var reference = new ReferenceInfo
            {
                Counter = index + 1,
                AbsolutePath = absolutePath,
                ReferenceId = referenceId,
                Hash = hash
            };
            _references.Add(reference);
            return referenceId;
        }

        /// <summary>
        /// Only raises the counter of an existing id. An unknown id throws
        /// ReferenceMissingException, whose ExtendMessage lists every cached id, path and counter.
        /// </summary>
        public string AddReference(string referenceId)
        {
            var reference = _references.FirstOrDefault(r => r.ReferenceId == referenceId);
            if (reference != null)
            {
                reference.Counter++;
                return reference.ReferenceId;
            }

            var exmsg = new System.Text.StringBuilder();
            foreach (var re in _references)
            {
                exmsg.Append($"#{re.ReferenceId},{re.AbsolutePath},{re.Counter}#");
            }

            var ex = new ReferenceMissingException(referenceId)
            {
                ExtendMessage = $"Cache Reference Count:{_references.Count};{exmsg}"
            };
            throw ex;
        }

        public bool TryGet(string referenceId, out string absolutePath)
        {
            // Ids are compared with ordinal string equality. Unknown ids go to
            // OnReferenceIdNotFound, which returns false with an empty path unless overridden.
            var ReferenceSymbol = _references.FirstOrDefault(s => s.ReferenceId == referenceId);
            if (ReferenceSymbol != null)
            {
                absolutePath = ReferenceSymbol.AbsolutePath;
                return true;
            }

            return OnReferenceIdNotFound(referenceId, out absolutePath);
        }


        public void Clear()
        {
            _references.Clear();
        }

        /// <summary>
        /// Entries and paths are kept and only the counters drop to zero, so TryGet still resolves
        /// ids after a reset.
        /// </summary>
        public void Reset()
        {
            foreach (var reference in _references)
            {
                reference.Counter = 0;
            }
        }

        /// <summary>
        /// An entry is added only when no existing one has the same hash and id. Loaded entries
        /// keep their own counter and path.
        /// </summary>
        public void Load(IList<ReferenceInfo> references)
        {
            if (references == null)
                throw new ArgumentNullException(nameof(references));
            foreach (var reference in references)
            {
                if (!_references.Any(r => r.Hash == reference.Hash && r.ReferenceId == reference.ReferenceId))
                {
                    _references.Add(reference);
                }
            }
        }

        /// <summary>
        /// Unresolvable ids give an empty string. Otherwise the first matching rule wins; with no
        /// rule, id "abc" for a.png gives Resources/abc.png, joined with the platform separator.
        /// </summary>
        public string GetRelativePath(string referenceId)
        {
            if (!TryGet(referenceId, out var absolutePath))
            {
                return string.Empty;
            }
            foreach (var rule in _rules.Where(rule => rule.Item1.Invoke(absolutePath)))
            {
                return rule.Item2.Invoke(absolutePath);
            }

            return Path.Combine(TargetPath, referenceId + Path.GetExtension(absolutePath));
        }
        /// <summary>
        /// 自定义真实引用资源的存储方式和逻辑。
        /// 无具体对引用的过滤，需要写好条件
        /// </summary>
        /// <param name="predicate">指定某些引用在存储时，应如何存储。参数为引用的真实物理路径。</param>
        /// <param name="func">返回该引用在Document进行保存时的路径。返回值为Document内部的相对路径 结果如Resources</param>
        public void AddRelativePathRule(Predicate<string> predicate, Func<string, string> func)
        {
            // A null predicate or null function is ignored without error.
            if (predicate == null || func == null)
                return;
            _rules.Add(new Tuple<Predicate<string>, Func<string, string>>(predicate, func));
        }

        private string GetReferenceId(string absolutePath, string hash)
        {
            var extension = Path.GetExtension(absolutePath);
            // Including the extension keeps files with the same bytes but different extensions
            // under different ids.
            return Md5SecurityUtility.Encrypt32(hash + extension);
        }

        protected virtual string GetHash(string absolutePath)
        {
            // Subclasses may hash differently. A missing file returns an empty string, which Add
            // treats as nothing to record.
            return File.Exists(absolutePath) ? _hashManager.GetHash(absolutePath) : "";
        }

        protected virtual bool OnReferenceIdNotFound(string referenceId, out string absolutePath)
        {
            absolutePath = "";
            return false;
        }
    }
}
