/*
 * Base for hyperlink protocol handlers, each keyed by a Protocol name and producing
 * HyperlinkInteraction objects for links. The two built-in singletons, Unknow and Empty, are made
 * through the private constructor and so have a null Protocol; external subclasses must supply a
 * non-null name. Unless it is overridden, CreateInteraction returns a default interaction that
 * opens only absolute http, https or mailto links through the shell. The generic subclass seals
 * that method so derived handlers return their own interaction type.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Sytazo.Threading;

namespace Sytazo.Paint {
    public abstract class HyperlinkProtocol {
        // 初始化 UnknowHyperlink 类型的单例。
        private static readonly HyperlinkProtocol unknow = new UnknowHyperlink();
        private static readonly HyperlinkProtocol empty = new EmptyHyperlink();

        private sealed class UnknowHyperlink : HyperlinkProtocol { }
        private sealed class EmptyHyperlink : HyperlinkProtocol { }

        private sealed class DefaultHyperlinkInteraction : HyperlinkInteraction {
            public DefaultHyperlinkInteraction(in Hyperlink hyperlink) : base(hyperlink) {
            }

            protected override Task ExecuteCoreAsync(HyperlinkExecutionContext context) {
                if (Hyperlink.IsEmpty) {
                    // 如果对应的协议是 Empty，创建 Empty 对应的 HyperlinkInteraction 实例，
                    // 但是这个实例本身不执行任何操作
                    return CompletedTask.Value;
                } else {
                    // Non-empty links that are not absolute http, https or mailto URIs are
                    // ignored. The process is started without waiting for it, and the method
                    // returns at once.
                    var p = Hyperlink.ToString();
                    if (IsShellOpenable(p)) {
                        Process.Start(new ProcessStartInfo(p) { UseShellExecute = true });
                    }
                    return CompletedTask.Value;
                }
            }

            private static bool IsShellOpenable(string link) {
                if (!System.Uri.TryCreate(link, UriKind.Absolute, out var uri)) {
                    return false;
                }
                return string.Equals(uri.Scheme, System.Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(uri.Scheme, System.Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(uri.Scheme, System.Uri.UriSchemeMailto, StringComparison.OrdinalIgnoreCase);
            }
        }      

        private HyperlinkProtocol() {

        }

        /// <summary>
        /// 能够被外部继承的方式提供的构造函数。
        /// </summary>
        /// <param name="protocol"></param>
        /// <exception cref="ArgumentNullException"></exception>
        protected HyperlinkProtocol(string protocol) {
            if (protocol == null) {
                throw new ArgumentNullException(nameof(protocol));
            }
            this.Protocol = protocol;
        }

        public string Protocol { get; }

        /// <summary>
        /// 尝试为此协议家族创建 Hyperlink 对应的 HyperlinkInteraction。
        /// </summary>
        public virtual HyperlinkInteraction CreateInteraction(in Hyperlink hyperlink) {
            return new DefaultHyperlinkInteraction(hyperlink);
        }

        public static HyperlinkProtocol Unknow {
            get { return unknow; }
        }

        public static HyperlinkProtocol Empty {
            get { return empty; }
        }
    }

    public abstract class HyperlinkProtocol<T> : HyperlinkProtocol where T : HyperlinkInteraction {
        protected HyperlinkProtocol(string protocol) : base(protocol) {
        }

        /// <summary>
        /// Sealed so that every handler derived from this class builds its interaction through
        /// CreateInteractionCore.
        /// </summary>
        public sealed override HyperlinkInteraction CreateInteraction(in Hyperlink hyperlink) {
            return CreateInteractionCore(hyperlink);
        }

        protected abstract T CreateInteractionCore(in Hyperlink hyperlink); 
    }
}
