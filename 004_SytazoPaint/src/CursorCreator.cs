/*
 * Loads each custom cursor from the Sytazo.Paint assembly's resources once, in the static
 * constructor, and serves them by CursorStyle. Default and None map to built-in cursors.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;

namespace Sytazo.Paint
{
    /// <summary>
    ///     光标生成器。
    /// </summary>
    public static class CursorCreator
    {
        /// <summary>
        /// Filled once by Initialize. Create hands out these shared Cursor objects themselves.
        /// </summary>
        private static Dictionary<CursorStyle, Cursor> _cursors;

        static CursorCreator()
        {
            Initialize();
        }

        private static void Initialize()
        {
            // 初始化自定义字典。
            _cursors = new Dictionary<CursorStyle, Cursor>();

            _cursors.Add(CursorStyle.Default, Cursors.Arrow);
            _cursors.Add(CursorStyle.NS, GetCursor("Resources/Cursor/NS.cur"));
            _cursors.Add(CursorStyle.NESW, GetCursor("Resources/Cursor/NESW.cur"));
            _cursors.Add(CursorStyle.WE, GetCursor("Resources/Cursor/WE.cur"));
            _cursors.Add(CursorStyle.NWSE, GetCursor("Resources/Cursor/NWSE.cur"));
            _cursors.Add(CursorStyle.Rotate, GetCursor("Resources/Cursor/Rotation.cur"));
            _cursors.Add(CursorStyle.Move, GetCursor("Resources/Cursor/Move.cur"));
            _cursors.Add(CursorStyle.Text, GetCursor("Resources/Cursor/TextCorner.cur"));
            _cursors.Add(CursorStyle.Origin, GetCursor("Resources/Cursor/ChangeOriginCur.cur"));
            _cursors.Add(CursorStyle.AddNode, GetCursor("Resources/Cursor/AddNode.cur"));
            _cursors.Add(CursorStyle.DragNode, GetCursor("Resources/Cursor/DragNode.cur"));
            _cursors.Add(CursorStyle.DrawFree, GetCursor("Resources/Cursor/DrawFreeCur.cur"));
            _cursors.Add(CursorStyle.Forbid, GetCursor("Resources/Cursor/Forbid.cur"));
            _cursors.Add(CursorStyle.Selection, GetCursor("Resources/Cursor/Selection.cur"));
            _cursors.Add(CursorStyle.None, Cursors.None);
        }

        private static Cursor GetCursor(string name)
        {
            // A relative path such as "Resources/Cursor/NS.cur" becomes
            // "/Sytazo.Paint;component/Resources/Cursor/NS.cur", which names a resource inside the
            // Sytazo.Paint assembly whichever assembly makes the call.
            StreamResourceInfo info =
                Application.GetResourceStream(new Uri(
                                                  string.Format("/Sytazo.Paint;component/{0}", name),
                                                  UriKind.Relative));
            if (info != null)
            {
                return new Cursor(info.Stream);
            }
            // When no resource stream is returned, the arrow cursor is used instead, so the style
            // still gets a dictionary entry.
            return Cursors.Arrow;
        }

        /// <summary>
        ///     创建指定风格的光标。
        /// </summary>
        /// <param name="curStyle">和光标风格枚举。</param>
        /// <returns>对应的光标。</returns>
        public static Cursor Create(CursorStyle curStyle)
        {
            // Throws KeyNotFoundException for any CursorStyle value that Initialize did not
            // register.
            return _cursors[curStyle];
        }
    }
}
