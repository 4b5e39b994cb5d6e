/*
 * Registers IAnimation types under string keys and creates instances from those keys. Registration
 * adds each key/type pair to a master list and copies it into the appearance, disappearance and
 * emphasis lists whose filter accepts the type. The public read-only collections wrap these same
 * lists, so they update in place. Setting a filter rebuilds its list from the master list.
 * CreateNewAnimation looks up the key, constructs the type with or without an owner, and tags the
 * result with a category, inferring it from list membership when none is given.
 */
using System;
using Sytazo.Paint.Framework.Animations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Sytazo.Paint.Animation.Effects.Animations {
    /// <summary>
    /// 表示动画类型工厂。
    /// </summary>
    public class AnimationFactory {
        /// <summary>
        /// Read-only wrappers over the Inner lists, created once in the constructor. Callers see
        /// later registrations without needing to fetch the collection again.
        /// </summary>
        private ReadOnlyCollection<KeyValuePair<string, Type>> animations;
        private ReadOnlyCollection<KeyValuePair<string, Type>> appearanceAnimations;
        private ReadOnlyCollection<KeyValuePair<string, Type>> disappearanceAnimations;
        private ReadOnlyCollection<KeyValuePair<string, Type>> emphiseAnimations;

        private Predicate<Type> appearancefilter;
        private Predicate<Type> disappearancefilter;
        private Predicate<Type> emphisefilter;

        /// <summary>
        /// Registration order is kept, and key lookups return the first match.
        /// </summary>
        readonly protected List<KeyValuePair<string, Type>> InnerAnimations;
        readonly protected List<KeyValuePair<string, Type>> InnerAppearanceAnimations;
        readonly protected List<KeyValuePair<string, Type>> InnerDisappearanceAnimations;
        readonly protected List<KeyValuePair<string, Type>> InnerEmphiseAnimations;

        /// <summary>
        /// 获取已注册的动画类型与其键之间的映射关系。
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, Type>> Animations {
            get => animations;
            private set => animations = value;
        }

        /// <summary>
        /// 获取已注册的入场动画类型与其键之间的映射关系。
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, Type>> AppearanceAnimations {
            get => appearanceAnimations;
            private set => appearanceAnimations = value;
        }

        /// <summary>
        /// 获取已注册的退场动画类型与其键之间的映射关系。
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, Type>> DisappearanceAnimations {
            get => disappearanceAnimations;
            private set => disappearanceAnimations = value;
        }

        /// <summary>
        /// 获取已注册的强调动画类型与其键之间的映射关系。
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, Type>> EmphiseAnimations {
            get => emphiseAnimations;
            private set => emphiseAnimations = value;
        }

        /// <summary>
        /// 获取或设置入场动画的过滤器。
        /// </summary>
        public Predicate<Type> AppearanceFilter {
            get => appearancefilter;
            // Rejects null and then rebuilds the appearance list from every registered animation,
            // so a new filter also applies to types registered earlier.
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                appearancefilter = value;
                FilterAnimations(InnerAppearanceAnimations, value);
            }
        }

        /// <summary>
        /// 获取或设置退场动画的过滤器。
        /// </summary>
        public Predicate<Type> DisappearanceFilter {
            get => disappearancefilter;
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                disappearancefilter = value;
                FilterAnimations(InnerDisappearanceAnimations, value);
            }
        }

        /// <summary>
        /// 获取或设置强调动画的过滤器。
        /// </summary>
        public Predicate<Type> EmphiseFilter {
            get => emphisefilter;
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                emphisefilter = value;
                FilterAnimations(InnerEmphiseAnimations, value);
            }
        }

        /// <summary>
        /// 初始化 <see cref="AnimationFactory"/> 类的实例。
        /// </summary>
        public AnimationFactory() {
            InnerAnimations = new List<KeyValuePair<string, Type>>();
            InnerAppearanceAnimations = new List<KeyValuePair<string, Type>>();
            InnerDisappearanceAnimations = new List<KeyValuePair<string, Type>>();
            InnerEmphiseAnimations = new List<KeyValuePair<string, Type>>();

            // The wrappers must exist before the filters are assigned, because each filter setter
            // iterates Animations.
            this.Animations = new ReadOnlyCollection<KeyValuePair<string, Type>>(InnerAnimations);
            AppearanceAnimations = new ReadOnlyCollection<KeyValuePair<string, Type>>(InnerAppearanceAnimations);
            DisappearanceAnimations = new ReadOnlyCollection<KeyValuePair<string, Type>>(InnerDisappearanceAnimations);
            EmphiseAnimations = new ReadOnlyCollection<KeyValuePair<string, Type>>(InnerEmphiseAnimations);

            // The default filters use a case-sensitive match on the type name. FadeInAnimation
            // goes to appearance, a name with Out goes to disappearance, and any other name goes
            // to emphasis. A name that contains both In and Out lands in both the appearance and
            // disappearance lists.
            AppearanceFilter = type => {
                return type.Name.Contains("In");
            };
            DisappearanceFilter = type => {
                return type.Name.Contains("Out");
            };
            EmphiseFilter = type => {
                return !type.Name.Contains("In") && !type.Name.Contains("Out");
            };
        }

        /// <summary>
        /// 注册默认的动画类型。
        /// </summary>
        public virtual void RegisterDefaultAnimations() {
            // Registers types from the assembly that contains AnimationFactory. A second call
            // throws, because the keys are already registered.
            RegisterAnimations(Assembly.GetAssembly(typeof(AnimationFactory)));
        }

        /// <summary>
        /// 注册指定程序集中的动画类型。
        /// </summary>
        /// <param name="assembly">程序集。</param>
        public virtual void RegisterAnimations(Assembly assembly) {
            // Each qualifying type is keyed by GenerateKey. If a key collides, the
            // ArgumentException stops the loop, and types registered before it stay registered.
            foreach (var type in assembly.GetTypes().Where(IsAppropriateAnimation)) {
                RegisterAnimation(GenerateKey(type), type);
            }
        }

        /// <summary>
        /// 注册动画类型。
        /// </summary>
        /// <param name="type">类型。</param>
        /// <exception cref="ArgumentException">类型无效 - 或 - 已存在与类型映射的键。</exception>
        public virtual void RegisterAnimation(Type type) {
            RegisterAnimation(GenerateKey(type), type);
        }

        /// <summary>
        /// 使用指定的键注册动画类型。
        /// </summary>
        /// <param name="key">与动画类目映射的键。</param>
        /// <param name="type">动画类型。</param>
        /// <exception cref="ArgumentException">key 为空 - 或 - 类型无效 - 或 - 已存在与类型映射的键。</exception>
        public virtual void RegisterAnimation(string key, Type type) {
            // All checks run before anything is added, so a rejected registration leaves every
            // list unchanged. A null type fails IsAppropriateAnimation and throws "Animation
            // expected."
            if (string.IsNullOrEmpty(key)) {
                throw new ArgumentException("key");
            }
            if (InnerAnimations.Any(x => x.Key == key)) {
                throw new ArgumentException("An animation with the same key has been registered.");
            }
            if (!IsAppropriateAnimation(type)) {
                throw new ArgumentException("Animation expected.");
            }

            var t = new KeyValuePair<string, Type>(key, type);

            InnerAnimations.Add(t);
            // The pair is offered to every category list, so one type can belong to several
            // categories or to none.
            FilterAnimation(InnerAppearanceAnimations, AppearanceFilter, t);
            FilterAnimation(InnerDisappearanceAnimations, DisappearanceFilter, t);
            FilterAnimation(InnerEmphiseAnimations, EmphiseFilter, t);
        }

        /// <summary>
        /// 创建指定键对应的新的动画实例。
        /// </summary>
        /// <param name="key">动画的键。</param>
        /// <param name="owner">动画的所有者。</param>
        public virtual IAnimation CreateNewAnimation(string key, UIElement owner) {
            return CreateNewAnimation(key, owner, null);
        }

        /// <summary>
        /// 创建指定键对应的、尚无所有者的新的动画实例（用于从存档恢复，所有者随后设置）。
        /// </summary>
        /// <param name="key">动画的键。</param>
        public virtual IAnimation CreateNewAnimation(string key) {
            return CreateNewAnimation(key, null, null);
        }

        /// <summary>
        /// 创建指定键及动画类目对应的新的动画实例。
        /// </summary>
        /// <param name="key">动画的键。</param>
        /// <param name="owner">动画的所有者。</param>
        /// <param name="category">动画类目。</param>
        /// <exception cref="ArgumentException">key 无效。</exception>
        public virtual IAnimation CreateNewAnimation(string key, UIElement owner, AnimationCategory? category) {
            // An unregistered key throws, even though a null return is used below for a null type.
            if (InnerAnimations.All(x => x.Key != key)) {
                throw new ArgumentException("key");
            }
            var type = InnerAnimations.First(x => x.Key == key).Value;
            if (type == null) {
                return null;
            }
            // Without an owner, the type's parameterless constructor is used, and a non-public one
            // is allowed, such as ScaleAnimation's internal one. With an owner, a constructor that
            // takes the owner is required.
            var animation = (owner == null ? Activator.CreateInstance(type, true) : Activator.CreateInstance(type, owner)) as IAnimation;
            if (animation != null) {
                // An explicit category wins. Otherwise appearance is checked before disappearance,
                // so a key in both lists is tagged Appearance, and a key in neither is tagged
                // Emphasis.
                if (!category.HasValue) {
                    if (InnerAppearanceAnimations.Any(x => x.Key == key)) {
                        category = AnimationCategory.Appearance;
                    } else {
                        if (InnerDisappearanceAnimations.Any(x => x.Key == key)) {
                            category = AnimationCategory.Disappearance;
                        } else {
                            category = AnimationCategory.Emphasis;
                        }
                    }
                }
                animation.SetAnimationType(category.Value);
            }

            return animation;
        }

        /// <summary>
        /// 判断指定类型是否为该工厂应生产的类型。
        /// </summary>
        /// <param name="type">类型。</param>
        public virtual bool IsAppropriateAnimation(Type type) {
            // Only concrete classes that implement IAnimation qualify.
            return typeof(IAnimation).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface;
        }

        /// <summary>
        /// 获取与指定动画绑定的键。
        /// </summary>
        /// <param name="animation">动画。</param>
        public string GetAnimationKey(IAnimation animation) {
            return GetAnimationKey(InnerAnimations, animation);
        }

        /// <summary>
        /// 获取与指定入场动画绑定的键。
        /// </summary>
        /// <param name="animation">入场动画。</param>
        public string GetAppearanceAnimationKey(IAnimation animation) {
            return GetAnimationKey(InnerAppearanceAnimations, animation);
        }

        /// <summary>
        /// 获取与指定退场动画绑定的键。
        /// </summary>
        /// <param name="animation">退场动画。</param>
        public string GetDisappearanceAnimationKey(IAnimation animation) {
            return GetAnimationKey(InnerDisappearanceAnimations, animation);
        }

        /// <summary>
        /// 获取与指定强调动画绑定的键。
        /// </summary>
        /// <param name="animation">强调动画。</param>
        public string GetEmphiseAnimationKey(IAnimation animation) {
            return GetAnimationKey(InnerEmphiseAnimations, animation);
        }

        /// <summary>
        /// 生成与指定动画类型绑定的键。
        /// </summary>
        /// <param name="type">动画类型。</param>
        protected virtual string GenerateKey(Type type) {
            // Removes every occurrence of "Animation" from the name, so ScaleAnimation gets the
            // key "Scale".
            return type.Name.Replace("Animation", "");
        }

        /// <summary>
        /// Clears and refills from the master list, keeping registration order.
        /// </summary>
        private void FilterAnimations(ICollection<KeyValuePair<string, Type>> collection, Predicate<Type> filter) {
            collection.Clear();
            foreach (KeyValuePair<string, Type> animation in this.Animations) {
                FilterAnimation(collection, filter, animation);
            }
        }

        private static void FilterAnimation(ICollection<KeyValuePair<string, Type>> collection, Predicate<Type> filter,
        KeyValuePair<string, Type> animation) {
            if (!filter(animation.Value)) {
                return;
            }
            // Since keys in the master list are unique, this check can only fail if the target
            // list already held that key.
            if (collection.Any(x => x.Key == animation.Key)) {
                throw new ArgumentException("An animation with the same key has been registered.");
            }
            collection.Add(animation);
        }

        /// <summary>
        /// Matches on the exact runtime type, not on base types. Returns the first registered key
        /// for that type, or an empty string for a null animation or an unknown type.
        /// </summary>
        private static string GetAnimationKey(List<KeyValuePair<string, Type>> list, IAnimation animation) {
            if (list == null) {
                throw new ArgumentNullException();
            }
            if (animation == null) {
                return string.Empty;
            }

            var type = animation.GetType();
            if (!list.Any(x => x.Value == type)) {
                return string.Empty;
            }
            return list.First(x => x.Value == type).Key;
        }
    }
}
