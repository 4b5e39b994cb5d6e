namespace Sytazo.Paint.Effects.Animations
{
    public enum AnimationDirection
    {
        Horizontal, Vertical
    }
}
