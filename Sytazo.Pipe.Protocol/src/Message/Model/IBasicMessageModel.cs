namespace Sytazo.Pipe.Protocol.Message.Model
{
    /// <summary>
    /// Marker of the models that SingleModelMessage carries as JSON.
    /// </summary>
    public interface IBasicMessageModel
    {
    }
}
