/*
 * Holds a sound clip's name and source Uri for an animation. The constructor lowercases the name
 * with the invariant culture, but the Name setter stores values unchanged.
 */
using System;
using System.Globalization;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations
{
    public class AnimationAudio : IAnimationAudio
    {
        private string _name;
        private Uri _source;

        public AnimationAudio(string name, Uri source)
        {
            // A null name throws here because ToLower is called on it.
            Name = name.ToLower(CultureInfo.InvariantCulture);
            Source = source;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public Uri Source
        {
            get => _source;
            set => _source = value;
        }
    }
}
