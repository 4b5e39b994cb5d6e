/*
 * Holds a slide's transition settings: the key of the effect played when entering the slide, its
 * length, and an optional audio source. Each setter raises PropertyChanged only when the stored
 * value actually changes. GetSaveInfo copies these values into a SlideSaveInfo and SetSaveInfo
 * reads them back, with the audio source kept in a SlideAnimationExtensionSaveInfo nested in the
 * save info's extensions.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Animation.Effects.Shaders.Transition;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using TimeSpan = System.TimeSpan;
using Uri = System.Uri;

namespace Sytazo.Paint
{
    public class SlideTransitionExtension : IExtension<Slide>, IExtensionSavable<SlideSaveInfo>, INotifyPropertyChanged
    {
        /// <summary>
        /// 获取或设置一个标识符，该标识符用于获取或设置上一张幻灯片切换到当前幻灯片时的转场特效。
        /// </summary>
        public string TransitionKey
        {
            get => transitionKey;
            set
            {
                if (transitionKey == value) return;
                transitionKey = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 获取或设置一个时间间隔，该时间间隔表示当前幻灯片与上一张幻灯片切换到当前幻灯片时的转场特效，在没有转场特效时幻灯片的停留时间。
        /// </summary>
        public TimeSpan Duration
        {
            get => duration;
            set
            {
                // Negative durations are clamped to zero; for example, setting -2 s stores 0 s,
                // and setting 0 s again afterwards raises nothing because the value is unchanged.
                if (value <= minDuration)
                {
                    value = minDuration;
                }

                if (duration == value) return;
                duration = value;
                OnPropertyChanged();
            }
        }

        public void Attached(Slide owner)
        {
        }

        public void Detached(Slide owner)
        {
        }

        public void GetSaveInfo(ref SlideSaveInfo saveInfo)
        {
            saveInfo.TransitionKey = TransitionKey;
            saveInfo.Duration = Duration;

            // The nested extension is created only when there is an audio source, so a slide
            // without sound adds nothing extra; an existing one is reused rather than added twice.
            if (TransitionMediaSource != null)
            {
                var ext = saveInfo.GetExtension<SlideAnimationExtensionSaveInfo>();
                if (ext is null)
                {
                    ext = new SlideAnimationExtensionSaveInfo();
                    saveInfo.Extensions.Add(ext);
                }

                ext.TransitionMediaSource = TransitionMediaSource;
            }
        }

        public void SetSaveInfo(SlideSaveInfo saveInfo)
        {
            TransitionKey = saveInfo.TransitionKey;
            // A missing duration leaves the current value in place, which is the half-second
            // default on a new extension, while a null TransitionKey is copied over as is.
            if (saveInfo.Duration is not null)
            {
                Duration = (TimeSpan)saveInfo.Duration;
            }

            var ext = saveInfo.GetExtension<SlideAnimationExtensionSaveInfo>();
            // Without the nested extension the current audio source is kept rather than cleared.
            if (ext is not null)
            {
                TransitionMediaSource = ext.TransitionMediaSource;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Uri TransitionMediaSource
        {
            get => transitionMediaSource;
            set
            {
                if (transitionMediaSource == value) return;
                transitionMediaSource = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Default length of 0.5 s, used until a setter or a saved value replaces it.
        /// </summary>
        private TimeSpan duration = TimeSpan.FromSeconds(0.5);
        private readonly TimeSpan minDuration = TimeSpan.FromSeconds(0);
        private string transitionKey;
        private Uri transitionMediaSource;

    }
}
