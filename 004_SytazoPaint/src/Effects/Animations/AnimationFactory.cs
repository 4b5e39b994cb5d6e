using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 动画工厂。
    /// </summary>
    public class AnimationFactory
    {
        #region Fields

        // filter definitions.
        private Predicate<Type> _appearanceFilter;
        private Predicate<Type> _disappearanceFilter;
        private Predicate<Type> _emphiseFilter;

        // registered animations.
        protected readonly List<KeyValuePair<string, Type>> InnerAnimations;
        protected readonly List<KeyValuePair<string, Type>> InnerAppearanceAnimations;
        protected readonly List<KeyValuePair<string, Type>> InnerDisappearanceAnimations;
        protected readonly List<KeyValuePair<string, Type>> InnerEmphiseAnimations;

        #endregion

        #region Properties

        #region UI Properties
        /// <summary>
        /// Gets the animations.
        /// Name, Type.
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, Type>> Animations { get; private set; }

        /// <summary>
        /// Gets the appearance animations.
        /// Name, Type.
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, Type>> AppearanceAnimations { get; private set; }

        /// <summary>
        /// Gets the disappearance animations.
        /// Name, Type.
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, Type>> DisappearanceAnimations { get; private set; }
        
        /// <summary>
        /// Gets the emphise animations.
        /// Name, Type.
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, Type>> EmphiseAnimations { get; private set; }
        #endregion

        #region Filters
        /// <summary>
        /// Gets or sets the appearance animation filter.
        /// You can add/remove a predefined appearance animation to/from the filter.
        /// Then appearance animation collection also change to refelct the changes.
        /// </summary>
        /// <value>
        /// The appearance filter.
        /// </value>
        /// <exception cref="System.ArgumentNullException">'value' cannot be null.
        /// or
        /// Filter changes are rejected by IsAppropriate-appearance-animation.</exception>
        public Predicate<Type> AppearanceFilter
        {
            get { return this._appearanceFilter; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                this._appearanceFilter = value;
                this.FilterAnimations(this.InnerAppearanceAnimations, value);
            }
        }

        /// <summary>
        /// Gets or sets the disappearance filter.
        /// You can add/remove a predefined disappearance animation to/from the filter.
        /// Then disappearance animation collection also change to refelct the changes.
        /// </summary>
        /// <value>
        /// The disappearance filter.
        /// </value>
        /// <exception cref="System.ArgumentNullException">'value' cannot be null.
        /// or
        /// Filter changes are rejected by IsAppropriate-disappearance-animation.</exception>
        public Predicate<Type> DisappearanceFilter
        {
            get { return this._disappearanceFilter; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                this._disappearanceFilter = value;
                this.FilterAnimations(this.InnerDisappearanceAnimations, value);
            }
        }

        /// <summary>
        /// Gets or sets the emphise filter.
        /// You can add/remove a predefined emphise animation to/from the filter.
        /// Then emphise animation collection also change to refelct the changes.
        /// </summary>
        /// <value>
        /// The emphise filter.
        /// </value>
        /// <exception cref="System.ArgumentNullException">'value' cannot be null.
        /// or
        /// Filter changes are rejected by IsAppropriate-emphise-animation.</exception>
        public Predicate<Type> EmphiseFilter
        {
            get { return this._emphiseFilter; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                this._emphiseFilter = value;
                this.FilterAnimations(this.InnerEmphiseAnimations, value);
            }
        }
        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationFactory"/> class.
        /// </summary>
        public AnimationFactory()
        {
            this.InnerAnimations = new List<KeyValuePair<string, Type>>();
            this.InnerAppearanceAnimations = new List<KeyValuePair<string, Type>>();
            this.InnerDisappearanceAnimations = new List<KeyValuePair<string, Type>>();
            this.InnerEmphiseAnimations = new List<KeyValuePair<string, Type>>();

            this.Animations = new ReadOnlyCollection<KeyValuePair<string, Type>>(this.InnerAnimations);
            this.AppearanceAnimations = new ReadOnlyCollection<KeyValuePair<string, Type>>(this.InnerAppearanceAnimations);
            this.DisappearanceAnimations = new ReadOnlyCollection<KeyValuePair<string, Type>>(this.InnerDisappearanceAnimations);
            this.EmphiseAnimations = new ReadOnlyCollection<KeyValuePair<string, Type>>(this.InnerEmphiseAnimations);

            this.AppearanceFilter = type => type.Name.Contains("In");
            this.DisappearanceFilter = type => type.Name.Contains("Out");
            this.EmphiseFilter = type => !type.Name.Contains("In") && !type.Name.Contains("Out");
        }
        #endregion

        /// <summary>
        /// Registers the default animations which are bundled in assembly "Sytazo.Paint.dll".
        /// </summary>
        public virtual void RegisterDefaultAnimations()
        {
            this.RegisterAnimations(Assembly.GetAssembly(typeof (AnimationFactory)));
        }

        /// <summary>
        /// Registers the animations from the specified assembly.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        public virtual void RegisterAnimations(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(this.IsAppropriateAnimation))
            {
                this.RegisterAnimation(GenerateKey(type), type);
            }
        }

        /// <summary>
        /// Registers a predefined animation with the specified type and key.
        /// </summary>
        /// <param name="type">The type of animation.</param>
        public virtual void RegisterAnimation(Type type)
        {
            this.RegisterAnimation(GenerateKey(type), type);
        }

        /// <summary>
        /// Registers a predefined animation with the specified type and key.
        /// </summary>
        /// <param name="key">The key of animation.</param>
        /// <param name="type">The type of animation.</param>
        /// <exception cref="System.ArgumentNullException">
        /// key cannot be null.
        /// </exception>
        /// <exception cref="System.ArgumentException">An animation with the same key has been registered,
        /// or
        /// Animation expected.</exception>
        public virtual void RegisterAnimation(string key, Type type)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("key");

            if (this.InnerAnimations.Any(x => x.Key == key))
                throw new ArgumentException("An animation with the same key has been registered.");

            if (!this.IsAppropriateAnimation(type))
                throw new ArgumentException("Animation expected.");

            var animation = new KeyValuePair<string, Type>(key, type);

            this.InnerAnimations.Add(animation);

            FilterAnimation(this.InnerAppearanceAnimations, this.AppearanceFilter, animation);
            FilterAnimation(this.InnerDisappearanceAnimations, this.DisappearanceFilter, animation);
            FilterAnimation(this.InnerEmphiseAnimations, this.EmphiseFilter, animation);
        }

        /// <summary>
        /// Creates a new animation with the specified key.
        /// </summary>
        /// <param name="key">The specified key.</param>
        /// <param name="owner">The owner.</param>
        /// <returns></returns>
        public virtual IAnimation CreateNewAnimation(string key, UIElement owner)
        {
            return this.CreateNewAnimation(key, owner, null);
        }

        /// <summary>
        /// Creates a new animation with the specified key and category.
        /// </summary>
        /// <param name="key">The specified key.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="category">The animation category.</param>
        /// <returns></returns>
        public virtual IAnimation CreateNewAnimation(string key, UIElement owner, AnimationCategory? category)
        {
            if (this.Animations.All(x => x.Key != key))
                throw new ArgumentException("key");

            var type = this.Animations.First(x => x.Key == key).Value;

            if (type == null)
                return null;

            var animation = Activator.CreateInstance(type, owner) as IAnimation;

            if (animation != null)
            {
                // check the category for the animation.
                if (category == null)
                {
                    if (this.AppearanceAnimations.Any(x => x.Key == key))
                        category = AnimationCategory.Appearance;
                    else if (this.DisappearanceAnimations.Any(x => x.Key == key))
                        category = AnimationCategory.Disappearance;
                    else
                        category = AnimationCategory.Emphasis;
                }

                animation.SetAnimationType(category.Value);
            }

            return animation;
        }

        /// <summary>
        /// Determines whether the specified type is appropriate animation type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if the specified type is appropriate animation type; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsAppropriateAnimation(Type type)
        {
            return typeof(IAnimation).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface;
        }

        public string GetAnimationKey(IAnimation animation)
        {
            return GetAnimationKey(this.InnerAnimations, animation);
        }

        public string GetAppearanceAnimationKey(IAnimation animation)
        {
            return GetAnimationKey(this.InnerAppearanceAnimations, animation);
        }

        public string GetDisappearanceAnimationKey(IAnimation animation)
        {
            return GetAnimationKey(this.InnerDisappearanceAnimations, animation);
        }

        public string GetEmphiseAnimationKey(IAnimation animation)
        {
            return GetAnimationKey(this.InnerEmphiseAnimations, animation);
        }

        /// <summary>
        /// Generates a new key based on the animation type name.
        /// </summary>
        /// <param name="type">The animation type.</param>
        /// <returns></returns>
        protected virtual string GenerateKey(Type type)
        {
            return type.Name.Replace("Animation", "");
        }

        /// <summary>
        /// Filters the animations based on the specified predicate.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="filter">The filter.</param>
        /// <exception cref="System.ArgumentException">An animation with the same key has been registered.</exception>
        private void FilterAnimations(ICollection<KeyValuePair<string, Type>> collection, Predicate<Type> filter)
        {
            collection.Clear();

            foreach (var animation in this.Animations)
            {
                FilterAnimation(collection, filter, animation);
            }
        }

        private static void FilterAnimation(ICollection<KeyValuePair<string, Type>> collection, Predicate<Type> filter, KeyValuePair<string, Type> animation)
        {
            if (!filter(animation.Value))
                return;

            if (collection.Any(x => x.Key == animation.Key))
                throw new ArgumentException("An animation with the same key has been registered.");

            collection.Add(animation);
        }

        private static string GetAnimationKey(List<KeyValuePair<string, Type>> list, IAnimation animation)
        {
            if (list == null)
                throw new ArgumentNullException();

            if (animation == null)
                return string.Empty;

            var type = animation.GetType();

            if (!list.Any(x => x.Value == type))
                return string.Empty;

            return list.First(x => x.Value == type).Key;
        }
    }
}
