using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Sytazo.Paint {
    /// <summary>
    /// PaintX 超链接功能的方法。
    /// </summary>
    public static class HyperlinkProtocols {
        private static readonly ConcurrentDictionary<string, HyperlinkProtocol> cache = new ConcurrentDictionary<string, HyperlinkProtocol>(StringComparer.OrdinalIgnoreCase);

        private static HyperlinkProtocol? generalHandler = null;

        /// <summary>
        /// 注册通用超链接协议，不匹配。
        /// </summary>
        /// <param name="protocol">此协议可以将任何字符串转为超链接。</param>
        public static void RegisterGeneral(HyperlinkProtocol protocol) {
            // Replaces any previously registered general handler, so the last call wins.
            generalHandler = protocol ?? throw new ArgumentNullException(nameof(protocol));
        }

        /// <summary>
        /// 从中注册多个超链接协议。
        /// </summary>
        public static void Register(HyperlinkProtocol protocol, params HyperlinkProtocol[] otherProtocols) {
            Register(protocol);
            // Protocols are added one at a time, so when a later one fails as null or as a
            // duplicate, those added before it stay registered.
            if (otherProtocols != null) {
                foreach (var otherProtocol in otherProtocols) {
                    Register(otherProtocol);
                }
            }
        }

        private static void Register(HyperlinkProtocol hyperlink) {
            if (hyperlink == null) {
                throw new ArgumentNullException(nameof(hyperlink));
            }

            // A name already in use throws ArgumentException naming the existing handler's type,
            // and the first registration is kept.
            if (!cache.TryAdd(hyperlink.Protocol, hyperlink)) {
                // 指定的键值已经被使用。
                cache.TryGetValue(hyperlink.Protocol, out var value);
                throw new ArgumentException($"已经存在针对 {hyperlink.Protocol} 协议的超链接处理器 {value.GetType().FullName}，不能重复添加。", nameof(hyperlink));
            }
        }

        /// <summary>
        /// 从指定的超链接处获取交互回调对象。
        /// </summary>
        /// <param name="hyperlink">所需要操作的超链接对象。</param>
        /// <returns></returns>
        public static HyperlinkInteraction CreateInteraction(this in Hyperlink hyperlink) {
            return GetProtocol(hyperlink.Protocol).CreateInteraction(hyperlink);
        }

        public static HyperlinkProtocol GetProtocol(string protocol) {
            if (string.IsNullOrWhiteSpace(protocol)) {
                return HyperlinkProtocol.Empty;
            }
            if (cache.TryGetValue(protocol, out var result)) {
                return result;
            }
            if (generalHandler != null) {
                return generalHandler;
            }

            return HyperlinkProtocol.Unknow;
        }        
    }
}
