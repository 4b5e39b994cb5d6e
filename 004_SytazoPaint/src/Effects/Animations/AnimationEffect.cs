namespace Sytazo.Paint.Effects.Animations
{
    public enum AnimationEffect
    {
        In, Out
    }
}
