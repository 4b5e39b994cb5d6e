/*
 * Keeps an ordered registry of key-to-type pairs for concrete TransitionEffect types and creates
 * effects by key. Types can be registered with an explicit key or with a key derived from the type
 * name, and whole assemblies can be scanned at once. Transitions is a read-only view over the same
 * list, so it shows registrations made later. Subclasses can override which types qualify, how
 * keys are made and how default registration works.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using Microsoft.Expression.Media.Effects;

namespace Sytazo.Paint.Effects.Shaders.Transition
{
    /// <summary>
    /// Факбрика переходов 
    /// </summary>
    public class TransitionFactory
    {
        #region Constructors

        /// <summary>
        /// Инициализация экземпляра класса <see cref="TransitionFactory"/>.
        /// </summary>
        public TransitionFactory()
        {
            // The read-only collection wraps this list rather than copying it. Callers see every
            // later registration but cannot change the list.
            InnerTransitions = new List<KeyValuePair<string, Type>>();
            Transitions =
                new ReadOnlyCollection<KeyValuePair<string, Type>>(InnerTransitions);
        }

        #endregion

        #region Inner Fields

        protected readonly List<KeyValuePair<string, Type>> InnerTransitions;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the registered transitions.
        /// </summary>
        /// <value>The transitions.</value>
        public ReadOnlyCollection<KeyValuePair<string, Type>> Transitions { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Регистриует дефолтные переходы 
        /// </summary>
        public virtual void RegisterDefaultTransitions()
        {
            // The order matters here. Duplicate keys throw, so a type in this assembly whose
            // derived key matches one already taken from the FadeTransitionEffect assembly stops
            // the call partway. Calling this method twice also throws.
            RegisterTransitions(Assembly.GetAssembly(typeof(FadeTransitionEffect)));
            RegisterTransitions(Assembly.GetAssembly(typeof(TransitionFactory)));
        }

        /// <summary>
        /// Регистрирует все переходы из сборки.
        /// </summary>
        public void RegisterTransitions(Assembly assembly)
        {
            // Each qualifying type is registered under its generated key. The first duplicate
            // throws and leaves the earlier types registered.
            foreach (Type type in assembly.GetTypes().Where(IsAppropriateTransition))
                RegisterTransition(type);
        }

        /// <summary>
        /// Регистрирует переход.
        /// </summary>
        public void RegisterTransition(Type type)
        {
            RegisterTransition(GenerateKey(type), type);
        }

        /// <summary>
        /// Регистрирует переход.
        /// </summary>
        public void RegisterTransition(string key, Type type)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("key");

            // Keys are compared case-sensitively with a linear scan, so "Swirl" and "swirl" count
            // as two different keys.
            if (InnerTransitions.Any(x => x.Key == key))
                throw new ArgumentException("An transition with the same key has been registered.");

            // A null type is rejected here too, because IsAssignableFrom(null) returns false.
            if (!IsAppropriateTransition(type))
                throw new ArgumentException("TransitionEffect expected.");

            InnerTransitions.Add(new KeyValuePair<string, Type>(key, type));
        }

        public virtual TransitionEffect CreateNewTransition(string key)
        {
            // Unlike registration, a null or empty key here returns null instead of throwing. An
            // unknown key throws.
            if (string.IsNullOrEmpty(key)) return null;

            if (InnerTransitions.All(x => x.Key != key))
                throw new ArgumentException("key");

            var type = InnerTransitions.First(x => x.Key == key).Value;

            if (type == null)
                return null;

            // Activator needs a public parameterless constructor, so a registered type without one
            // fails here rather than at registration.
            return Activator.CreateInstance(type) as TransitionEffect;
        }

        #endregion
        #region Protected Methods

        protected virtual bool IsAppropriateTransition(Type type)
        {
            // Only concrete TransitionEffect types pass, so abstract bases such as
            // RandomizedTransitionEffect are skipped.
            return (typeof(TransitionEffect).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface);
        }

        protected virtual string GenerateKey(Type type)
        {
            // Example: SwirlTransitionEffect becomes "Swirl". Replace removes every occurrence of
            // the suffix, so two types whose names differ only by that text would collide.
            return type.Name.Replace("TransitionEffect", "");
        }

        #endregion
    }
}
