/*
 * Pairs an adapter type with a factory delegate. Without a delegate, it falls back to
 * Activator.CreateInstance on the type, which needs a parameterless constructor. Each
 * CreatePictureAdapter call returns a new adapter.
 */
using Sytazo.Paint.Features.Elements.Images;
using System;

namespace Sytazo.Paint.Features.Elements.Images
{
    internal class PictureAdapterCreator
    {
        private readonly Type _pictureAdapterType;
        private readonly Func<PictureAdapter> _creator;
        public PictureAdapterCreator(Type pictureAdapterType, Func<PictureAdapter>? pictureAdapterCreator = null)
        {
            _pictureAdapterType = pictureAdapterType;
            _creator = pictureAdapterCreator ?? (() => (PictureAdapter)Activator.CreateInstance(PictureAdapterType)!);
        }

        public Type PictureAdapterType => _pictureAdapterType;

        private Func<PictureAdapter> Creator => _creator;

        public PictureAdapter CreatePictureAdapter() => Creator.Invoke();
    }


}
