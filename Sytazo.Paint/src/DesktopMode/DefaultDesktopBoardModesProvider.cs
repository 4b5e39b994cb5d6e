/*
 * Supplies the desktop board's pen and eraser modes. Each is created only when its property is
 * first read, and that same instance is returned on every later read. Disposal touches only the
 * pen mode, and only if it was created: it is switched off as an input processor and then
 * disposed.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.DesktopMode
{
    public class DefaultDesktopBoardModesProvider : IDesktopBoardModesProvider
    {
        private readonly Lazy<SoftPenInputFromBoardWritingMode>
            _penMode =
                new Lazy<SoftPenInputFromBoardWritingMode>(() =>
                    new SoftPenInputFromBoardWritingMode());

        private readonly Lazy<EraserMode>
            _eraserMode =
                new Lazy<EraserMode>(() => new EraserMode());

        public Mode PenMode => _penMode.Value;

        public Mode EraserMode => _eraserMode.Value;

        #region IDisposable Support

        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Checking IsValueCreated keeps disposal from creating a pen mode that was
                    // never used.
                    if (_penMode.IsValueCreated)
                    {
                        ((InputProcessor)_penMode.Value).SwitchOff();
                        _penMode.Value.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
