namespace Sytazo.Paint.Framework
{
    public class Initializer : IPaintInitializer
    {
        void IPaintInitializer.Initialize()
        {
        }

        void IPaintInitializer.Initialize(Board board)
        {
            // Every board this initializer runs on gets an ExclusiveModeFilter.
            board.AddFilter(new ExclusiveModeFilter());
            // And the click filter of its interactive buttons.
            board.AddFilter(new InteractiveButtonClickFilter());
        }
    }
}
