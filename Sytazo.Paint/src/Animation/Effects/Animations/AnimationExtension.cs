/*
 * Stores per-animation metadata (Id, Number, Trigger, TriggerSource and category) in an
 * AnimationInfoExtension kept in the animation's Extensions collection. Every accessor goes
 * through GetInfoExtension, which returns the first existing extension of that type or creates and
 * attaches a new one. Because of this, reading any value on a fresh animation also attaches an
 * extension that already carries a new Id.
 */
using System;
using System.Linq;
using System.Windows.Media.Animation;
using Sytazo.Paint.Framework.Animations;

namespace Sytazo.Paint.Animation.Effects.Animations {
    public static class AnimationExtension {
        public static string GetId(this IAnimation animation) {
            return GetInfoExtension(animation).Id;
        }

        internal static void SetId(this IAnimation animation, string id) {
            GetInfoExtension(animation).Id = id;
        }

        public static void SetNewId(this IAnimation animation) {
            // Replaces the Id with a new GUID string, which is 32 hex digits with no hyphens.
            GetInfoExtension(animation).Id = AnimationInfoExtension.NextNewId();
        }

        public static int GetNumber(this IAnimation animation) {
            return GetInfoExtension(animation).Number;
        }

        public static void SetNumber(this IAnimation animation, int number) {
            GetInfoExtension(animation).Number = number;
        }

        public static void SetTrigger(this IAnimation animation, AnimationTrigger trigger,
        string triggerSource = null) {
            var info = GetInfoExtension(animation);
            // Null becomes an empty string, so HasTriggerSource treats null and empty the same
            // way.
            if (string.IsNullOrEmpty(triggerSource)) {
                triggerSource = string.Empty;
            }
            info.Trigger = trigger;
            info.TriggerSource = triggerSource;
        }

        public static string GetTriggerSource(this IAnimation animation) {
            return GetInfoExtension(animation).TriggerSource;
        }

        public static void SetTriggerSource(this IAnimation animation, string source) {
            var info = GetInfoExtension(animation);
            if (string.IsNullOrEmpty(source)) {
                source = string.Empty;
            }
            info.TriggerSource = source;
        }

        public static bool HasTriggerSource(this IAnimation animation) {
            return !string.IsNullOrEmpty(GetTriggerSource(animation));
        }

        public static AnimationTrigger GetTrigger(this IAnimation animation) {
            return GetInfoExtension(animation).Trigger;
        }

        public static void SetAnimationType(this IAnimation animation, AnimationCategory category) {
            GetInfoExtension(animation).AnimationCategory = category;
        }

        public static AnimationCategory GetAnimationType(this IAnimation animation) {
            return GetInfoExtension(animation).AnimationCategory;
        }

        /// <summary>
        /// Throws on a null animation. Otherwise it lazily attaches one extension, and later calls
        /// return that same instance through FirstOrDefault.
        /// </summary>
        public static AnimationInfoExtension GetInfoExtension(IAnimation animation) {
            if (animation == null) {
                throw new ArgumentNullException("animation");
            }
            var extension = animation.Extensions.OfType<AnimationInfoExtension>().FirstOrDefault();
            if (extension != null) {
                return extension;
            }
            extension = new AnimationInfoExtension();
            animation.Extensions.Add(extension);
            return extension;
        }
    }
}
