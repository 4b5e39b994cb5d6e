/*
 * Turns a CursorStyle into a WPF Cursor, loading custom .cur files from this assembly's
 * Resources/Cursor folder on first request and keeping every loaded result in a static cache.
 * Default and None are preset to built-in cursors. Styles without a file name fall back to Arrow
 * on every call, without caching. A load that throws is traced through CurrentTracer and replaced
 * by Arrow, and that Arrow is cached under the style, so the file is not retried.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics.Trace;

namespace Sytazo.Paint.Framework
{
    public static class CustomCursors
    {
        /// <summary>
        /// Read only when a cursor is first loaded, so a tracer set later never sees earlier
        /// failures; null turns tracing off.
        /// </summary>
        private static ITracer m_CurrentTracer;
        
        public static ITracer CurrentTracer
        {
            get => m_CurrentTracer;
            set => m_CurrentTracer = value;
        }

        static Cursor GetCursor(string name, ITracer tracer)
        {
            try
            {
                var resource = Application.GetResourceStream(new Uri("/Sytazo.Paint.Framework;component/Resources/Cursor/" + name, UriKind.Relative));
                // scaleWithDpi makes the cursor follow the display DPI; a null resource result
                // also yields Arrow.
                return resource == null ? Cursors.Arrow : new Cursor(resource.Stream, scaleWithDpi: true);
            }
            catch (IOException e)
            {
                tracer?.Trace(e);
                return Cursors.Arrow;
            }
            catch (Exception e)
            {
                tracer?.Trace(e);
                return Cursors.Arrow;
            }
        }

        private static readonly Dictionary<CursorStyle, Cursor> m_CachedCursors = new Dictionary<CursorStyle, Cursor>()
        {
            { CursorStyle.Default, Cursors.Arrow },
            { CursorStyle.None, Cursors.None }
        };

        private static readonly Dictionary<CursorStyle, string> m_CursorFilenames = new Dictionary<CursorStyle, string>()
        {
            { CursorStyle.NS, "NS.cur" },
            { CursorStyle.NESW, "NESW.cur" },
            { CursorStyle.WE, "WE.cur" },
            { CursorStyle.NWSE, "NWSE.cur" },
            { CursorStyle.Rotate, "Rotation.cur" },
            { CursorStyle.Move, "Move.cur" },
            { CursorStyle.Text, "TextCorner.cur" },
            { CursorStyle.Origin, "ChangeOriginCur.cur" },
            { CursorStyle.AddNode, "AddNode.cur" },
            { CursorStyle.DragNode, "DragNode.cur" },
            { CursorStyle.DrawFree, "DrawFreeCur.cur" },
            { CursorStyle.Forbid, "Forbid.cur" },
            { CursorStyle.Selection, "Selection.cur" },
            { CursorStyle.Cross, "Cross.cur" },
            { CursorStyle.NS_S, "NS_S.cur" },
            { CursorStyle.WE_S, "WE_S.cur" },
            { CursorStyle.Grasp, "Grasp.cur"},
            { CursorStyle.Grasp_Pressed, "Grasp_Pressed.cur"}
        };

        public static Cursor GetCursor(CursorStyle curStyle)
        {
            if (m_CachedCursors.TryGetValue(curStyle, out var cursor))
            {
                return cursor;
            }

            if (m_CursorFilenames.TryGetValue(curStyle, out var filename) is false)
            {
                return Cursors.Arrow;
            }

            var newCursor = GetCursor(filename, CurrentTracer);
            // Reached only after the cache lookup missed, so Add never meets an existing key here.
            m_CachedCursors.Add(curStyle, newCursor);
            return m_CachedCursors[curStyle];
        }
    }
}
