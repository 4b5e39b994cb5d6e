using System.Windows.Controls;

namespace Sytazo.Paint.Media;

/// <summary>
/// Gives each <see cref="Audio"/> a <see cref="MediaBar"/>; the start sets it through
/// <see cref="Audio.SetMediaBarProxy"/>.
/// </summary>
public class MediaBarFactory : IMediaBarFactory
{
    public ContentControl Create(IMedia media) => new MediaBar(media);
}
