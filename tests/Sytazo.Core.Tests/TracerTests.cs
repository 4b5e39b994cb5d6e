/*
 * Checks Tracer's level filter, its lazily built messages, its debug tags and the handing over to
 * a new listener. The constructor installs a CaptureListener as the global TraceListener.Instance
 * for each test. That listener writes each trace as "eventId eventValue [tags]", so the assertions
 * show how Tracer fills in the id, the value and the tags.
 */
using System;
using System.Collections.Generic;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Trace;
using Xunit;

namespace Sytazo.Core.Tests
{
    public class TracerTests
    {
        private readonly CaptureListener _listener = new CaptureListener();

        public TracerTests()
        {
            DebuggingProperties.SetIsDebug(false);
            // Instance is global and each test sets it again, so lines from other tests never
            // reach this listener.
            TraceListener.Instance = _listener;
        }

        [Fact]
        public void MessagesBelowTheLevelAreDropped()
        {
            var tracer = Tracer.BuildLogTracer("Core");
            tracer.TraceLevel = TraceLevel.Warning;
            var built = false;

            // Info is below Warning, so the message delegate is never called and a dropped message
            // is never built.
            tracer.Info(() => { built = true; return "info"; });
            tracer.Warning("careful", "disk");
            tracer.Error(new InvalidOperationException("broken"));

            Assert.False(built);
            Assert.Equal(2, _listener.Lines.Count);
            // The event id is the bracketed level, and the tags are the tracer's name, the level,
            // and then the tags passed to the call.
            Assert.Equal("[Warning] careful [Core,[Warning],disk]", _listener.Lines[0]);
            // An error traces the exception's text, which begins with its type name and message.
            Assert.StartsWith("[Error] System.InvalidOperationException: broken", _listener.Lines[1]);
        }

        [Fact]
        public void DebugMessagesPassOnlyWithAnEnabledTag()
        {
            // A tracer with no name has no name tag, so its tags begin with the level.
            var tracer = Tracer.BuildLogTracer();
            tracer.TraceLevel = TraceLevel.Debug;
            tracer.EnabledDebugTags = new DebugTags(new HashSet<string> { "net" });

            tracer.Debug("skipped", "io");
            tracer.Debug("sent", "net");

            // The io message is dropped because only "net" is enabled. A passed debug message puts
            // its tag before the text.
            Assert.Equal(new[] { "[Debug] net sent [[Debug],net]" }, _listener.Lines);
        }

        [Fact]
        public void ReplacedListenerIsToldOfItsSuccessor()
        {
            var next = new CaptureListener();

            // Replacing the instance calls Changing on the old listener with the new one. After
            // that, traces go only to the new listener.
            TraceListener.Instance = next;
            Tracer.Error("to the new one");

            Assert.Same(next, _listener.Successor);
            Assert.Empty(_listener.Lines);
            Assert.Single(next.Lines);
        }

        /// <summary>
        /// Implementing INotifyTracer lets the listener be told which listener takes its place
        /// through Changing.
        /// </summary>
        private class CaptureListener : ITracerListener, INotifyTracer
        {
            public List<string> Lines { get; } = new List<string>();

            public ITracerListener Successor { get; private set; }

            public void Trace(string eventId, string eventValue = null, params string[] tag) =>
                Lines.Add($"{eventId} {eventValue} [{string.Join(",", tag)}]");

            public void Trace(string eventId, IEnumerable<KeyValuePair<string, string>> eventParams, params string[] tag) =>
                Lines.Add(eventId);

            public void Trace(Exception exception, string type = null, params string[] tag) =>
                Lines.Add(exception.Message);

            public void Changing(ITracerListener newListener) => Successor = newListener;
        }
    }
}
