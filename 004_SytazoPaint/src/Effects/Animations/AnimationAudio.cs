using System;
using System.Globalization;
using System.Windows;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// Аудио анимации
    /// </summary>
    public class AnimationAudio
    {
        #region Constructors

        /// <summary>
        /// Инициализация экземпляра класса <see cref="AnimationAudio"/>.
        /// </summary>
        public AnimationAudio(string name, Uri source)
        {
            Name = name.ToLower(CultureInfo.InvariantCulture);
            Source = source;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Имя.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Источник аудио.
        /// </summary>
        public Uri Source { get; set; }

        #endregion
    }
}
