/*
 * Immutable hyperlink value parsed from a string. The field start keeps the whole trimmed text,
 * and other keeps the part before the first colon, or null when there is no colon. Protocol, Uri
 * and GetContentPart all derive their results from these two fields, while equality and hashing
 * use start alone with ordinal comparison. A default instance and one built from null or blank
 * text both have a null start, so both are empty and equal to each other.
 */
using System;
using System.Runtime.InteropServices;

namespace Sytazo.Paint {
    /// <summary>
    /// 表示一个超链接值。
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public readonly struct Hyperlink {
        // 不考虑 null 是因为 struct 作为字段，自动初始化为 null 后，start 和 other 会是 null。而构造函数可以通过处理 null 来办到自动的清理。

#pragma warning disable CS8618
#pragma warning disable CS8602

        private readonly string start;
        private readonly string? other;

        /// <summary>
        /// 从字符串中解析超链接。
        /// </summary>
        /// <param name="hyperlink"></param>
        public Hyperlink(string hyperlink) {
            // Null, empty or whitespace input leaves both fields null, which gives the same value
            // as default(Hyperlink).
            if (string.IsNullOrWhiteSpace(hyperlink)) {
                start = null;
                other = null;
                return;
            }
            hyperlink = hyperlink.Trim();
            var index = hyperlink.IndexOf(":", StringComparison.OrdinalIgnoreCase);
            if (index < 0) {
                start = hyperlink;
                other = null;
                return;
            }
            this.start = hyperlink;
            this.other = hyperlink.Substring(0, index);
        }

        /// <summary>
        /// 获取协议家族。
        /// </summary>
        public string Protocol {
            get {
                if (!string.IsNullOrWhiteSpace(other)) {
                    return other;
                }

                return "";
            }
        }

        /// <summary>
        /// 获取除去协议名称后的内容部分。
        /// </summary>
        /// <returns></returns>
        public string GetContentPart() {
            if (string.IsNullOrWhiteSpace(start)) {
                return "";
            }

            if (other == null) {
                return start;
            }

            var index = other.Length + ":".Length;
            if (start.Length >= index + 2 && start[index] == '/' && start[index + 1] == '/') {
                index += 2;
            }
            if (start.Length <= index) {
                return "";
            }

            return start.Substring(index);
        }

        /// <summary>
        /// 获取超链接的字符串表示形式。
        /// </summary>
        public string Uri {
            get {
                if (!string.IsNullOrWhiteSpace(start)) {
                    return start;
                }

                return "";
            }
        }

        public bool IsEmpty {
            get {
                return string.IsNullOrWhiteSpace(start);
            }
        }

        public override string ToString() {
            return Uri;
        }

        public override bool Equals(object? obj) {
            if (obj is Hyperlink h) {
                return string.Equals(this.start, h.start, StringComparison.Ordinal);
            }
            return false;
        }

        public override int GetHashCode() {
            return -90531424 + (start == null ? 0 : StringComparer.Ordinal.GetHashCode(start));
        }

        public static bool operator ==(Hyperlink left, Hyperlink right) {
            return left.Equals(right);
        }

        public static bool operator !=(Hyperlink left, Hyperlink right) {
            return !(left == right);
        }

        /// <summary>
        /// A null interaction converts to default, which is an empty hyperlink.
        /// </summary>
        public static implicit operator Hyperlink(HyperlinkInteraction? @operator) {
            return @operator?.Hyperlink ?? default;
        }

#pragma warning restore CS8618
#pragma warning restore CS8602

    }
}
