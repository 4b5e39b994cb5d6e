/*
 * Client for the action channel, with MessageServiceBase's behaviour unchanged.
 */
namespace Sytazo.EasiNote.Pipe
{
    public class ActionMessageClient : MessageServiceBase
    {
    }
}
