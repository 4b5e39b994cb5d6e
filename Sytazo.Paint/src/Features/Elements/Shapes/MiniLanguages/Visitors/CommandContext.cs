using System;

namespace Sytazo.Paint.Features.Elements.Shapes.MiniLanguages.Visitors
{
    /// <summary>
    ///     命令上下文
    /// </summary>
    public struct CommandContext
    {
        /// <summary>
        ///     初始化 <see cref="CommandContext" />.
        /// </summary>
        public CommandContext(string originalText) : this()
        {
            // Syntaxes take this struct by ref, so the Length they set is seen by the parser;
            // visitors get it by in and can only read it. Null text is rejected.
            OriginalText = originalText ?? throw new ArgumentNullException(nameof(originalText));
        }

        /// <summary>
        ///     原始文本
        /// </summary>
        public readonly string OriginalText { get; }

        /// <summary>
        ///     起始下标
        /// </summary>
        public int StartIndex { readonly get; internal set; }

        /// <summary>
        ///     长度
        /// </summary>
        public int Length { readonly get; internal set; }

        /// <summary>
        ///     当前命令
        /// </summary>
        public char Command { readonly get; internal set; }
    }
}
