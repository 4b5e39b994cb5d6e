/*
 * Filters log calls by level and debug tags, then forwards each surviving message to a wrapped
 * ITracer as an event whose id names the level and whose tags combine this tracer's own tags, the
 * level marker and the call's tags. BuildLogTracer makes child tracers that share the same output
 * tracer and append their tags to the parent's. A cached flag records whether the tracer's own
 * tags already satisfy the DebugTags filter, which lets every Debug call through without checking
 * per-call tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Diagnostics.Trace
{
    public class LogTracer : ILogTracer, ITracer
    {
        private readonly string[] _tracerTags;
        private DebugTags _enabledDebugTags;
        /// <summary>
        /// Null means not yet computed; IsCurrentTracerAlwaysEnableDebugTag fills it lazily, and
        /// the EnabledDebugTags setter recomputes it only once it holds a value.
        /// </summary>
        private bool? _isCurrentTracerAlwaysEnableDebugTag;

        public ITracer OutputTracer { get; }

        internal LogTracer(ITracer outputTracer, string[] tracerTags, TraceLevel traceLevel, DebugTags enabledDebugTags)
        {
            _tracerTags = tracerTags;
            this.OutputTracer = outputTracer;
            this.TraceLevel = traceLevel;
            this.EnabledDebugTags = enabledDebugTags;
        }

        public DebugTags EnabledDebugTags
        {
            get { return _enabledDebugTags; }
            set
            {
                _enabledDebugTags = value;
                // Recomputing only an existing cached value keeps it in step with the new filter;
                // if nothing is cached, the next Debug call computes it. The constructor goes
                // through this setter while the cache is still null, so no filter check runs
                // there.
                if (_isCurrentTracerAlwaysEnableDebugTag != null)
                {
                    _isCurrentTracerAlwaysEnableDebugTag = _tracerTags != null && _tracerTags.Length > 0
                        && this.EnabledDebugTags.IsTagEnable(_tracerTags);
                }
            }
        }

        public TraceLevel TraceLevel { get; set; }

        public void Debug(string message, params string[] tags)
        {
            if (tags == null) throw new ArgumentNullException(nameof(tags));

            // The level check comes first, so a disabled Debug call skips tag filtering and string
            // building entirely.
            if (this.TraceLevel >= TraceLevel.Debug)
            {
                if (this.IsCurrentTracerAlwaysEnableDebugTag || this.EnabledDebugTags.IsTagEnable(tags))
                {
                    string tagString = string.Empty;
                    if (tags.Length > 0)
                    {
                        tagString = " " + string.Join(",", tags);
                    }

                    // A tracer tagged Net calling Debug("x", "db") sends event id "[Debug] db",
                    // value "x" and tags Net, [Debug], db.
                    this.Trace($"{Context.Debug}{tagString}",
                        message,
                        this.BuildTags(tags, Context.Debug)
                    );
                }
            }
        }

        /// <summary>
        /// getMessage runs only after the level and tag checks pass, so an expensive message costs
        /// nothing when debug output is filtered out.
        /// </summary>
        public void Debug([NotNull]Func<string> getMessage, params string[] tags)
        {
            if (getMessage == null) throw new ArgumentNullException(nameof(getMessage));
            if (tags == null) throw new ArgumentNullException(nameof(tags));

            if (this.TraceLevel >= TraceLevel.Debug)
            {
                if (this.IsCurrentTracerAlwaysEnableDebugTag || this.EnabledDebugTags.IsTagEnable(tags))
                {
                    string tagString = string.Empty;
                    if (tags.Length > 0)
                    {
                        tagString = " " + string.Join(",", tags);
                    }

                    this.Trace($"{Context.Debug}{tagString}",
                        getMessage(),
                        this.BuildTags(tags, Context.Debug)
                    );
                }
            }
        }

        public void Info(string message, params string[] tags)
        {
            if (this.TraceLevel >= TraceLevel.Info)
            {
                // Info, Warning and Error ignore debug tags; only the level decides, and the event
                // id is just the level marker.
                this.Trace(Context.Info, message, this.BuildTags(tags, Context.Info));
            }
        }

        public void Info([NotNull]Func<string> getMessage, params string[] tags)
        {
            if (getMessage == null) throw new ArgumentNullException(nameof(getMessage));

            if (this.TraceLevel >= TraceLevel.Info)
            {
                this.Trace(Context.Info, getMessage(),
                    this.BuildTags(tags, Context.Info));
            }
        }

        public void Warning(string message, params string[] tags)
        {
            if (this.TraceLevel >= TraceLevel.Warning)
            {
                this.Trace(Context.Warning, message, this.BuildTags(tags, Context.Warning));
            }
        }

        public void Warning([NotNull]Func<string> messageFactory, params string[] tags)
        {
            if (messageFactory == null) throw new ArgumentNullException(nameof(messageFactory));

            if (this.TraceLevel >= TraceLevel.Warning)
            {
                this.Trace(Context.Warning, messageFactory(),
                    this.BuildTags(tags, Context.Warning));
            }
        }

        public void Warning([NotNull]Exception exception, params string[] tags)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));

            if (this.TraceLevel >= TraceLevel.Warning)
            {
                this.Trace(Context.Warning, exception.ToString(), this.BuildTags(tags, Context.Warning));
            }
        }

        public void Error(string message, params string[] tags)
        {
            if (this.TraceLevel >= TraceLevel.Error)
            {
                this.Trace(Context.Error, message, this.BuildTags(tags, Context.Error));
            }
        }

        public void Error([NotNull]Exception exception, params string[] tags)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));

            if (this.TraceLevel >= TraceLevel.Error)
            {
                this.Trace(Context.Error, exception.ToString(), this.BuildTags(tags, Context.Error));
            }
        }

        public IReadOnlyCollection<string> TracerTags => _tracerTags;

        public ILogTracer BuildLogTracer(params string[] tags)
        {
            // The child copies the current TraceLevel and DebugTags now; assigning new ones to
            // this tracer later does not reach it, while both keep writing to the same
            // OutputTracer. A tracer tagged A building with B yields tags A, B.
            return new LogTracer(this.OutputTracer, MergeArrays(_tracerTags, tags), this.TraceLevel, this.EnabledDebugTags);
        }

        /// <summary>
        /// These overloads pass events straight to OutputTracer with no level or tag filtering.
        /// </summary>
        public void Trace(string eventId, string eventValue = null, params string[] tag)
        {
            this.OutputTracer.Trace(eventId, eventValue, tag);
        }

        public void Trace(string eventId, IEnumerable<KeyValuePair<string, string>> eventParams, params string[] tag)
        {
            this.OutputTracer.Trace(eventId, eventParams, tag);
        }

        public void Trace(Exception exception, string type = null, params string[] tag)
        {
            this.OutputTracer.Trace(exception, type, tag);
        }

        private bool IsCurrentTracerAlwaysEnableDebugTag
        {
            get
            {
                if (_isCurrentTracerAlwaysEnableDebugTag == null)
                {
                    // A tracer without its own tags caches false, leaving Debug to judge each
                    // call's tags alone.
                    if (_tracerTags != null && _tracerTags.Length > 0)
                    {
                        _isCurrentTracerAlwaysEnableDebugTag = this.EnabledDebugTags.IsTagEnable(_tracerTags);
                    }
                    else
                    {
                        _isCurrentTracerAlwaysEnableDebugTag = false;
                    }
                }

                return _isCurrentTracerAlwaysEnableDebugTag.Value;
            }
        }

        private string[] BuildTags(string[] tags, params string[] addTags)
        {
            return MergeArrays(_tracerTags, addTags, tags);
        }

        private static T[] MergeArrays<T>(params T[][] mergeList)
        {
            // Inputs are copied in turn at a running offset into one array sized to their total
            // length, e.g. [A], [[Info]], [b, c] give A, [Info], b, c.
            T[] merged = new T[mergeList.Sum(temp => temp.Length)];
            int offset = 0;
            for (int i = 0; i < mergeList.Length; i++)
            {
                T[] array = mergeList[i];

                Array.Copy(
                    sourceArray: array,
                    sourceIndex: 0,
                    destinationArray: merged,
                    destinationIndex: offset,
                    length: array.Length
                );

                offset += array.Length;
            }

            return merged;
        }

        public static class Context
        {
            public const string Debug = "[Debug]";
            public const string Info = "[Info]";
            public const string Warning = "[Warning]";
            public const string Error = "[Error]";
        }
    }
}
