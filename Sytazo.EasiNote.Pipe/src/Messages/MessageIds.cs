/*
 * Numeric ids attached to message classes through the Message attribute; every constant here is
 * used by exactly one class and all values differ.
 */
namespace Sytazo.EasiNote.Pipe.Messages
{
    internal class MessageIds
    {
        public const int AppHandshake = 1;
        public const int AppExit = 2;

        public const int AppActivate = 10;
        public const int AppDeactivate = 11;

        public const int InsertVideoMessage = 60;

        public const int InsertPicture = 65;

        public const int PreviousSlide = 73;
        public const int NextSlide = 74;

        public const int Response = 20;
        public const int Request = 21;
    }
}
