// Stand-in for the Shockwave Flash ActiveX control as the WinForms wrapper (aximp) exposes it. There is
// no Flash player here: the control shows an empty area, keeps the movie it is given, has no frames and
// never reports a finished load.
using System;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public delegate void _IShockwaveFlashEvents_OnReadyStateChangeEventHandler(object sender, _IShockwaveFlashEvents_OnReadyStateChangeEvent e);

    public class _IShockwaveFlashEvents_OnReadyStateChangeEvent
    {
        public int newState;
    }

    public class AxShockwaveFlash : Control
    {
        private int _currentFrame;

        /// <summary>The movie's address.</summary>
        public string Movie { get; set; }

        /// <summary>No movie is loaded, so there are no frames.</summary>
        public int TotalFrames => 0;

        public event _IShockwaveFlashEvents_OnReadyStateChangeEventHandler OnReadyStateChange;

        public int CurrentFrame() => _currentFrame;

        public void GotoFrame(int frameNum) => _currentFrame = Math.Max(0, Math.Min(frameNum, TotalFrames));

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
