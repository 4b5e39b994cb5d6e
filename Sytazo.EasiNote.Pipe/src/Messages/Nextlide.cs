/*
 * Two messages without fields that step slides back and forward, each with its own MessageIds
 * value.
 */
using Sytazo.Pipe.Protocol;

namespace Sytazo.EasiNote.Pipe.Messages
{
    [Message(MessageIds.PreviousSlide)]
    public class PreviousSlideMessage : ParametersMessage
    {
    }

    [Message(MessageIds.NextSlide)]
    public class NextSlideMessage : ParametersMessage
    {
    }
}
