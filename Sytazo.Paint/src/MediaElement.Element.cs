/*
 * Carries the details of a media failure to event handlers: the constructor sets the error code
 * and exception, and they stay read-only outside the class.
 */
using System;
using Sytazo.Windows.Media;

namespace Sytazo.Paint;

public class MediaFailedEventArgs : EventArgs
{
    private Exception mException;
    private MediaErrorCode mMediaErrorCode;
    private bool mHandled;

    public MediaFailedEventArgs(MediaErrorCode code, Exception exception)
    {
        ErrorCode = code;
        Exception = exception;
    }

    public Exception Exception
    {
        get { return mException; }
        private set
        {
            mException = value;
        }
    }

    public MediaErrorCode ErrorCode
    {
        get { return mMediaErrorCode; }
        private set
        {
            mMediaErrorCode = value;
        }
    }

    /// <summary>
    /// Handled is the one public writable property, so a handler can mark the failure as dealt
    /// with.
    /// </summary>
    public bool Handled
    {
        get { return mHandled; }
        set { mHandled = value; }
    }
}
