/*
 * Lets an animation target return to its preparing state or move to its played state.
 */
namespace Sytazo.Paint.Effects.Animations
{
    public interface IAnimationState
    {
        void BackToPreparingState();
        void GoToPlayedState();
    }
}
