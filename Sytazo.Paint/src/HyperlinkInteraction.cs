using System;
using System.Threading.Tasks;

namespace Sytazo.Paint {
    /// <summary>
    /// Wraps one hyperlink for a protocol, supplying its tooltip text and its action.
    /// </summary>
    public abstract class HyperlinkInteraction {
        protected internal Hyperlink Hyperlink { get; }

        protected HyperlinkInteraction(in Hyperlink hyperlink) {
            Hyperlink = hyperlink;
        }

        /// <summary>
        /// 获取对应此超链接的 ToolTip 文本内容。
        /// </summary>
        /// <returns></returns>
        public string CreateToolTipMessage(HyperlinkExecutionContext? context = default) {
            // A null context is replaced by Empty, so the Core overrides never receive null.
            return CreateToolTipMessageCore(context ?? HyperlinkExecutionContext.Empty);
        }

        /// <summary>
        /// 获取对应此超链接的 ToolTip 文本内容。
        /// </summary>
        /// <param name="source">触发点击操作的源，例如 HyperlinkElement 或者 Hyperlink.Element 等。</param>
        /// <returns></returns>
        public string CreateToolTipMessage(object source) {
            if (source == null) {
                throw new ArgumentNullException(nameof(source));
            }

            return CreateToolTipMessageCore(new HyperlinkExecutionContext(source));
        }

        /// <summary>
        /// 将超链接进行变换。
        /// </summary>
        public virtual string Transform(HyperLinkTransformContent transformContent) {
            // By default the link is returned unchanged. Overrides may remap it using the id
            // pairs.
            return Hyperlink.Uri;
        }

        /// <summary>
        /// 对具体的 <see cref="HyperlinkProtocol"/> 提供创建用于 <see cref="Hyperlink"/> 的显示文本的支持。
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        protected virtual string CreateToolTipMessageCore(HyperlinkExecutionContext context) {
            return ToString();
        }

        /// <summary>
        /// 异步执行操作。
        /// </summary>
        public Task ExecuteAsync(HyperlinkExecutionContext? context = default) {
            return ExecuteCoreAsync(context ?? HyperlinkExecutionContext.Empty);
        }

        /// <summary>
        /// 异步执行操作。
        /// </summary>
        /// <param name="source">触发点击操作的源，例如 HyperlinkElement 或者 Hyperlink.Element 等。</param>
        public Task ExecuteAsync(object source) {
            if (source == null) {
                throw new ArgumentNullException(nameof(source));
            }

            return ExecuteCoreAsync(new HyperlinkExecutionContext(source));
        }

        /// <summary>
        /// 对具体的 <see cref="HyperlinkProtocol"/> 提供执行操作的支持。
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        protected abstract Task ExecuteCoreAsync(HyperlinkExecutionContext context);

        public override string ToString() {
            return this.Hyperlink.ToString();
        }
    }
}
