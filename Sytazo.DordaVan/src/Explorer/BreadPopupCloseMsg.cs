/*
 * Classifies raw Win32 message IDs, deciding which mouse-button, non-client click,
 * mouse-activation and window-position messages should close the breadcrumb dropdown.
 */
namespace Sytazo.DordaVan.Explorer
{
    public static class BreadPopupCloseMsg
    {
        private const int WM_LBUTTONDBLCLK = 515;
        private const int WM_LBUTTONDOWN = 513;
        private const int WM_LBUTTONUP = 514;
        private const int WM_RBUTTONDBLCLK = 518;
        private const int WM_RBUTTONDOWN = 516;
        private const int WM_RBUTTONUP = 517;
        private const int WM_MOUSEACTIVATE = 33;
        private const int WM_NCLBUTTONDOWN = 161;
        private const int WM_NCLBUTTONUP = 162;
        private const int WM_WINDOWPOSCHANGING = 70;

        /// <summary>
        /// Returns true for the ten listed IDs and false for all others. Only the message ID is
        /// inspected, never its wParam or lParam.
        /// </summary>
        public static bool IsCloseMsg(int msg)
        {
            switch (msg)
            {
                case WM_MOUSEACTIVATE:
                case WM_WINDOWPOSCHANGING:
                case WM_NCLBUTTONDOWN:
                case WM_NCLBUTTONUP:
                case WM_LBUTTONDOWN:
                case WM_LBUTTONUP:
                case WM_LBUTTONDBLCLK:
                case WM_RBUTTONDOWN:
                case WM_RBUTTONUP:
                case WM_RBUTTONDBLCLK:
                    return true;
                default: return false;
            }
        }
    }
}
