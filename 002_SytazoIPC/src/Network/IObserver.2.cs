namespace Sytazo.IPC.Network
{
    /// <summary>
    /// Receives connection events; OnConnect hands over the callback used to reply to that client.
    /// </summary>
    interface IObserver
    {
        void OnConnect(string clientID, IDuplexCallback callback);
        void OnDisconnect(string clientID);
        void OnReceiveMessage(string message);
    }
}
