using System;
using Sytazo.EasiNote.Pipe;
using Sytazo.EasiNote.Pipe.Messages;

namespace Sytazo.EasiNote.Business.Services
{
    /// <summary>
    /// The board's place on the pipe hub (Sytazo.EasiNote.Pipe's MessageServer): it joins as a whiteboard
    /// ("EasiNote" handshake), tells the hub while it is the active whiteboard, and carries out what the hub routes
    /// to it: insert a picture or video, go to the previous or next slide. The actions run on the pipe's thread.
    /// </summary>
    public class WhiteboardPipeClient
    {
        private readonly ActionMessageClient _client = new ActionMessageClient();

        public WhiteboardPipeClient(Action<string> insertPicture, Action<string> insertVideo, Action previousSlide, Action nextSlide)
        {
            _client.Init();
            _client.Register<InsertPictureMessage>((s, e) => insertPicture(e.Message.FilePath));
            _client.Register<InsertVideoMessage>((s, e) => insertVideo(e.Message.FilePath));
            _client.Register<PreviousSlideMessage>((s, e) => previousSlide());
            _client.Register<NextSlideMessage>((s, e) => nextSlide());
        }

        /// <summary>
        /// Connects to the hub and shakes hands as a whiteboard; false when no hub answers there.
        /// </summary>
        public bool Join(string host, int port)
        {
            if (!_client.Connect(host, port))
            {
                return false;
            }
            _client.Start();
            _client.SendMessage(new AppHandshakeMessage { AppName = AppFlag.EasiNote.ToString() });
            return true;
        }

        /// <summary>
        /// The board is the whiteboard in front: the hub routes to it first.
        /// </summary>
        public void Activate() => _client.SendMessage(new AppActivateMessage());

        public void Deactivate() => _client.SendMessage(new AppDeactivateMessage());

        /// <summary>
        /// Leaves the hub.
        /// </summary>
        public void Leave()
        {
            _client.SendMessageSync(new AppExitMessage());
            _client.Close();
        }
    }
}
