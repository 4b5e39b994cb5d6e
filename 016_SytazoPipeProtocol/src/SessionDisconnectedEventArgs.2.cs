namespace Sytazo.Pipe.Protocol
{
    /// <summary>
    /// Raised with the session that has disconnected; it adds nothing beyond what the base carries.
    /// </summary>
    public class SessionDisconnectedEventArgs : SessionEventArgs
    {
        public SessionDisconnectedEventArgs(BasicMessageSession session) : base(session) { }
    }
}
