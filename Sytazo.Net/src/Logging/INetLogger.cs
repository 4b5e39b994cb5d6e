/*
 * Logs typed state; the formatter turns that state and a nullable exception into text.
 */
namespace Sytazo.Net.Logging;

using System;

public interface INetLogger
{
    void Log<TState>(NetLogLevel logLevel, NetEventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter);
}
