/*
 * Keeps one process-wide auto-play flag and four internal static events: hiding and showing the
 * bottom toolbar, a slide index change given as an old and a new value, and a
 * backing-out-to-outline signal. Each event has its own Raise method, which does nothing when no
 * handler is attached. Because the events are static, a subscriber stays attached until it removes
 * itself.
 */
using System;

namespace Sytazo.Office.OfficeShow
{
    /// <summary>
    /// 外部Document管理类
    /// </summary>
    public class DocumentManager
    {
        internal static bool IsAutoPlay = true;

        #region event

        internal static event Action OnHiddenBottomToolBar;

        internal static void RaiseHiddenBottomToolBar()
        {
            if (OnHiddenBottomToolBar != null)
            {
                OnHiddenBottomToolBar();
            }
        }


        internal static event Action OnShowBottomToolBar;

        internal static void RaiseShowBottomToolBar()
        {
            if (OnShowBottomToolBar != null)
            {
                OnShowBottomToolBar();
            }
        }

        internal static event Action<int, int> OnPptCurrentIndexChanged;

        /// <summary>
        /// Passes oldValue and newValue through unchanged, so handlers receive them in that order.
        /// </summary>
        internal static void RaisePptCurrentIndexChanged(int oldValue, int newValue)
        {
            if (OnPptCurrentIndexChanged != null)
            {
                OnPptCurrentIndexChanged(oldValue, newValue);
            }
        }

        internal static event Action OnPptBackingOutline;

        internal static void RaisePptBackingOutline()
        {
            if (OnPptBackingOutline != null)
            {
                OnPptBackingOutline();
            }
        }

        #endregion
    }
}
