/*
 * Holds one shared AnimationFactory and adds extension methods that map an animation to its type
 * key and a saved type key back to a new animation. It is marked obsolete, so each use raises a
 * compiler warning.
 */
using System;

using Sytazo.Paint.Animation.Effects.Animations;
using Sytazo.Paint.Framework.Animations;

// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Animation.Storage
{
    [Obsolete("这只是补丁方案，需要修改底层或等待 Compile 之后才可以做到比较好的设计")]
    public static class AnimationSaveInfoExtension
    {
        /// <summary>
        /// SaveInfoProviderInner reads this same property, so assigning a new factory changes where
        /// later assembly loads register animation types.
        /// </summary>
        public static AnimationFactory AnimationFactory
        {
            get => animationFactory;
            set => animationFactory = value;
        }

        internal static string GetAnimationTypeKey(this IAnimation animation)
        {
            return AnimationFactory.GetAnimationKey(animation);
        }

        /// <summary>
        /// Any exception from the factory turns into null, so callers check for null instead of
        /// catching.
        /// </summary>
        internal static IAnimation? CreateAnimation(this AnimationSaveInfo saveInfo)
        {
            try
            {
                return AnimationFactory.CreateNewAnimation(saveInfo.Type);
            }
            catch(Exception)
            {
                return null;
            }
        }

        private static AnimationFactory animationFactory = new AnimationFactory();
    }
}
