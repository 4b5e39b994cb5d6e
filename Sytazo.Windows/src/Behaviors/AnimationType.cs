namespace Sytazo.Windows.Behaviors
{
    /// <summary>
    /// How a drag window goes away: at once, or fading out.
    /// </summary>
    public enum AnimationType
    {
        None,
        Fade
    }
}
