namespace Sytazo.EasiNote.Foundation.Interface
{
    /// <summary>
    /// A utility the user starts from the program's tool container, e.g. one that inserts an element.
    /// </summary>
    public abstract class UtilitiesBase
    {
        public void StartUp()
        {
            OnStartUp();
        }

        protected abstract void OnStartUp();
    }
}
