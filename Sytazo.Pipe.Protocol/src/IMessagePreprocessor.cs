/*
 * Hooks around sending and receiving: each may replace the message by ref, and PreReceive also
 * reports sender, targets and a filter flag.
 */
using System.Collections.Generic;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessagePreprocessor
    {
        void PreSend(ref IMessage message, List<string> targets);
        void PreReceive(ref IMessage message, out string sender, out List<string> targets, out bool isFilter);
        void SetMessageParser(IMessageParser messageParser);
    }
}
