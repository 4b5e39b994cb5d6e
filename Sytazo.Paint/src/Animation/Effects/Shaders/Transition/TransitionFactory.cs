using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Microsoft.Xaml.Behaviors.Media;

namespace Sytazo.Paint.Animation.Effects.Shaders.Transition
{
    /// <summary>
    /// 过渡效果工厂
    /// </summary>
    public class TransitionFactory
    {
        private readonly ReadOnlyCollection<KeyValuePair<string, Type>> transitions;
        private readonly List<KeyValuePair<string, Type>> innerTransitions;

        /// <summary>
        /// Gets the regietered transitions.
        /// </summary>
        public ReadOnlyCollection<KeyValuePair<string, Type>> Transitions => transitions;

        /// <summary>
        /// Gets the inner transitions.
        /// </summary>
        protected List<KeyValuePair<string, Type>> InnerTransitions => innerTransitions;

        #region 构造器

        /// <summary>
        /// Initializes a new instance of the <see cref="TransitionFactory"/> class.
        /// </summary>
        public TransitionFactory()
        {
            innerTransitions = new List<KeyValuePair<string, Type>>();
            // A read-only view over innerTransitions rather than a copy, so later registrations
            // show up in Transitions at once.
            transitions = new ReadOnlyCollection<KeyValuePair<string, Type>>(InnerTransitions);
        }

        #endregion

        /// <summary>
        /// Registers the default transitions.
        /// </summary>
        public virtual void RegisterDefaultTransitions()
        {
            // Registration order matters: a type in this assembly whose key matches one already
            // taken from the effects assembly makes RegisterTransition throw, which stops the rest
            // of this call.
            RegisterTransitions(Assembly.GetAssembly(typeof(Microsoft.Expression.Media.Effects.FadeTransitionEffect)));
            RegisterTransitions(Assembly.GetAssembly(typeof(TransitionFactory)));
        }

        /// <summary>
        /// Registers the transitions.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        public void RegisterTransitions(Assembly assembly)
        {
            // Abstract bases such as RandomizedTransitionEffect are filtered out here, so the type
            // check in RegisterTransition passes for every type that gets this far.
            foreach (Type type in assembly.GetTypes().Where(IsAppropriateTransition))
            {
                RegisterTransition(type);
            }
        }

        /// <summary>
        /// Registers the transition.
        /// </summary>
        /// <param name="type">The type.</param>
        public void RegisterTransition(Type type)
        {
            // The key is derived from the type name; see GenerateKey.
            RegisterTransition(GenerateKey(type), type);
        }

        /// <summary>
        /// Registers the transition.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="type">The type.</param>
        /// <exception cref="System.ArgumentException">
        /// key
        /// or
        /// An transition with the same key has been registered.
        /// or
        /// TransitionEffect expected.
        /// </exception>
        public void RegisterTransition(string key, Type type)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key");
            }

            // Keys compare ordinally and case-sensitively, so "Swirl" and "swirl" are two separate
            // keys. Lookup is a linear scan.
            if (InnerTransitions.Any(x => x.Key == key))
            {
                throw new ArgumentException("An transition with the same key has been registered.");
            }

            // A null type also fails here, because IsAssignableFrom returns false for null.
            if (!IsAppropriateTransition(type))
            {
                throw new ArgumentException("TransitionEffect expected.");
            }

            InnerTransitions.Add(new KeyValuePair<string, Type>(key, type));
        }

        /// <summary>
        /// Creates the new transition.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">key</exception>
        public virtual TransitionEffect CreateNewTransition(string key)
        {
            // A null or empty key returns null, while an unknown key throws.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            if (InnerTransitions.All(x => x.Key != key))
            {
                throw new ArgumentException("key");
            }

            Type objType = InnerTransitions.First(x => x.Key == key).Value;
            // Activator needs a public parameterless constructor, which IsAppropriateTransition
            // does not check. Each call returns a new instance.
            return objType == null ? null : Activator.CreateInstance(objType) as TransitionEffect;
        }

        /// <summary>
        /// Determines whether [is appropriate transition] [the specified type].
        /// </summary>
        /// <param name="type">The type.</param>
        protected virtual bool IsAppropriateTransition(Type type)
        {
            // Only concrete TransitionEffect types pass, because CreateNewTransition has to be
            // able to instantiate them.
            return typeof(TransitionEffect).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface;
        }

        /// <summary>
        /// Generates the key.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        protected virtual string GenerateKey(Type type)
        {
            // Removes every occurrence, not just a suffix. Examples: SwirlTransitionEffect gives
            // "Swirl"; RandomizedLinesHorizontalTransitionEffect gives
            // "RandomizedLinesHorizontal".
            return type.Name.Replace("TransitionEffect", "");
        }
    }
}
