/*
 * Checks that setting AnimationCategory on an AnimationInfoExtension raises PropertyChanged once,
 * with that property's own name. The handler records every name raised, so an extra or differently
 * named notification fails the comparison.
 */
using System.Collections.Generic;
using Sytazo.Paint.Animation.Effects.Animations;
using Sytazo.Paint.Framework.Animations;
using Xunit;

namespace Sytazo.Paint.Tests
{
    public class AnimationInfoTests
    {
        [Fact]
        public void SettingTheCategoryNotifiesByItsPropertyName()
        {
            var info = new AnimationInfoExtension();
            var names = new List<string>();
            info.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            info.AnimationCategory = AnimationCategory.Disappearance;

            Assert.Equal(new[] { nameof(AnimationInfoExtension.AnimationCategory) }, names);
        }
    }
}
