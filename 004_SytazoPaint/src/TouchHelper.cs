/*
 * Keeps the touch points of the most recent WPF touch frame in a static field, so any code can
 * read them or their count.
 */
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
    internal class TouchHelper
    {
        private static TouchPointCollection _touchPointCollection;

        /// <summary>
        /// Runs on first use of the class, so frames before that are never recorded. Removing the
        /// handler before adding it keeps it from being subscribed twice.
        /// </summary>
        static TouchHelper()
        {
            Touch.FrameReported -= new TouchFrameEventHandler(Touch_FrameReported);
            Touch.FrameReported += new TouchFrameEventHandler(Touch_FrameReported);
            _touchPointCollection = new TouchPointCollection();
        }

        private static void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            // Replaces the whole collection on every frame; a null result becomes an empty
            // collection, so GetTouchPointsCount never reads null.
            _touchPointCollection = e.GetTouchPoints(null);
            if (_touchPointCollection == null)
            {
                _touchPointCollection = new TouchPointCollection();
            }
        }

        public static TouchPointCollection GetTouchPoints()
        {
            return _touchPointCollection;
        }
        
        public static int GetTouchPointsCount()
        {            
            return _touchPointCollection.Count;
        }
    }
}
