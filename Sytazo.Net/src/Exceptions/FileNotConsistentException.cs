namespace Sytazo.Net.Exceptions;

/// <summary>
/// The received byte count differs from the length the server announced.
/// </summary>
public class FileNotConsistentException : Exception
{
    public FileNotConsistentException(string message) : base(message)
    {
    }
}
