/*
 * Routes the text editor's diagnostics to one shared ILogTracer. A default tracer tagged with
 * TextEditor is built lazily on first use, unless SetOutputTracer installs another one first.
 * Every logging member forwards through InnerTracer with null-conditional calls, so they do
 * nothing while no tracer is set. CreateConditional captures whether tracing is on for a tag in a
 * TextTracerConditional that can be tested directly in an if.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Diagnostics.Trace;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    public static class TextTracer
    {
        #region Consts

        /// <summary>
        /// Tag names callers can hand to CreateConditional or to the tags parameter of the logging
        /// methods.
        /// </summary>
        public static class DebugTag
        {
            public const string Cursor = "Cursor";

            public const string TextRenderSize = "文本渲染大小";

            public const string ClearSelection = "文本选择";

            public const string RenderText = "文本渲染";
        }

        /// <summary>
        /// TextEditor logger
        /// </summary>
        public const string TextEditor = "[TextEditor]";

        #endregion

        #region Tracer Life

        /// <summary>
        /// Holds the default tracer factory until first use; it is set to null once a tracer is
        /// materialised or replaced, so the default is never built after SetOutputTracer has run.
        /// </summary>
        private static Lazy<ILogTracer> _logTracer =
            new Lazy<ILogTracer>(() => Tracer.BuildLogTracer(TextEditor));

        private static ILogTracer _innerTracer;

        private static readonly object TracerSyncObj = new object();

        /// <summary>
        /// 设置唯一的LogTracer
        /// </summary>
        /// <param name="tracer"></param>
        public static void SetOutputTracer(ILogTracer tracer)
        {
            InnerTracer = tracer;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// CallerMemberName fills name with the calling member's name, so a bare call logs at Debug
        /// level where it was made.
        /// </summary>
        internal static void LogCallMemberName([CallerMemberName]string name = "") =>
            InnerTracer?.Debug(name);

        /// <summary>
        /// Double-checked lock: the outer null test skips locking once a tracer exists, and the
        /// inner test keeps two threads from both materialising the lazy value.
        /// </summary>
        [CanBeNull]
        private static ILogTracer InnerTracer
        {
            get {
                if (_innerTracer == null)
                {
                    lock (TracerSyncObj)
                    {
                        // After a tracer has been set to null, _logTracer is null too, so the
                        // getter keeps returning null rather than falling back to the default.
                        if (_innerTracer == null && _logTracer != null)
                        {
                            _innerTracer = _logTracer.Value;
                            _logTracer = null;
                        }
                    }
                }

                return _innerTracer;
            }
            set {
                // The switch is reported through the outgoing tracer before the swap, outside the
                // lock.
                _innerTracer?.Debug(() => $"切换LogTracer从{_innerTracer.GetType().FullName}切换为{value?.GetType().FullName ?? "null"}");
                lock (TracerSyncObj)
                {
                    // Dropping the factory here means a later getter call cannot replace the
                    // tracer assigned here with the default.
                    _logTracer = null;
                    _innerTracer = value;
                }
            }
        }

        #endregion

        #region Public Props & Methods

        /// <summary>
        /// Tracer启用的调试标签
        /// </summary>
        public static DebugTags EnabledDebugTags
        {
            get => InnerTracer?.EnabledDebugTags;
            // Without a tracer the assignment is dropped, and reading the property back gives
            // null.
            set {
                if (InnerTracer != null)
                {
                    InnerTracer.EnabledDebugTags = value;
                }
            }
        }

        /// <summary>
        /// Tracer的输出级别
        /// </summary>
        public static TraceLevel TraceLevel
        {
            // Falls back to default(TraceLevel) when there is no tracer.
            get => InnerTracer?.TraceLevel ?? default(TraceLevel);
            set {
                if (InnerTracer != null)
                {
                    InnerTracer.TraceLevel = value;
                }
            }
        }

        /// <summary>
        /// Tracer的tags
        /// </summary>
        public static IReadOnlyCollection<string> TracerTags => InnerTracer?.TracerTags ?? Array.Empty<string>();

        #region trace level
        /// <inheritdoc cref="Debug"/>
        internal static void Debug(string message, params string[] tags)
            => InnerTracer?.Debug(message, tags);

        /// <inheritdoc cref="Debug"/>
        internal static void Debug(Func<string> messageFactory, params string[] tags)
            => InnerTracer?.Debug(messageFactory, tags);

        /// <inheritdoc cref="Info"/>
        internal static void Info(string message, params string[] tags)
            => InnerTracer?.Info(message, tags);

        /// <inheritdoc cref="Info"/>
        internal static void Info(Func<string> messageFactory, params string[] tags)
            => InnerTracer?.Info(messageFactory, tags);

        /// <inheritdoc cref="Warning"/>
        internal static void Warning(string message, params string[] tags)
            => InnerTracer?.Warning(message, tags);

        /// <inheritdoc cref="Warning"/>
        internal static void Warning(Func<string> messageFactory, params string[] tags)
            => InnerTracer?.Warning(messageFactory, tags);

        /// <inheritdoc cref="Warning"/>
        internal static void Warning(Exception exception, params string[] tags)
            => InnerTracer?.Warning(exception, tags);

        /// <inheritdoc cref="Error"/>
        internal static void Error(string message, params string[] tags)
            => InnerTracer?.Error(message, tags);

        /// <inheritdoc cref="Error"/>
        internal static void Error(Exception exception, params string[] tags)
            => InnerTracer?.Error(exception, tags);
        #endregion

        /// <summary>
        /// 根据自己定义的Tag创建LogTracer
        /// </summary>
        /// <param name="tags"></param>
        /// <returns></returns>
        internal static ILogTracer BuildLogTracer(params string[] tags)
            => InnerTracer?.BuildLogTracer(tags);

        /// <summary>
        /// True only when a tracer exists, its TraceLevel compares above the value 5, and the tag
        /// is enabled; the answer is computed once here and does not follow later changes to the
        /// tracer.
        /// </summary>
        internal static TextTracerConditional CreateConditional(string debugTag)
            => new TextTracerConditional(InnerTracer is { } && InnerTracer.TraceLevel > (TraceLevel)5 && InnerTracer.EnabledDebugTags.IsTagEnable(debugTag));

        internal static TextTracerConditional CreateConditional(string[] debugTagList)
            => new TextTracerConditional(InnerTracer is { } && InnerTracer.TraceLevel > (TraceLevel)5 && InnerTracer.EnabledDebugTags.IsTagEnable(debugTagList));
        #endregion
    }

    /// <summary>
    /// 临时处理这个“花哨”的做法的
    /// </summary>
    internal class TextTracerConditional
    {
        private readonly bool _isTrue;

        /// <summary>
        /// Holds a fixed answer; Check returns it as a plain bool.
        /// </summary>
        public TextTracerConditional(bool isTrue)
            => _isTrue = isTrue;

        /// <summary>
        /// 检查
        /// </summary>
        /// <returns></returns>
        public bool Check() => _isTrue;

        /// <summary>
        /// Lets an instance be used directly as an if condition, which then evaluates to _isTrue.
        /// </summary>
        public static bool operator true(TextTracerConditional textTracerConditional) => textTracerConditional._isTrue;

        //下面的使用位置无意义，所以为了通过编译，直接返回 _isTrue
        public static bool operator false(TextTracerConditional textTracerConditional) => textTracerConditional._isTrue;
    }
}
