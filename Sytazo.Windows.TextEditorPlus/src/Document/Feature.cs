/*
 * Holds a set of feature strings as a list: the Inclusive methods add only strings not yet
 * present, and the Exclusive methods remove matches. Each of them raises OnFeatureChanged once,
 * after the whole batch. HasFeature tests whether every string of another feature is present.
 * Clone and the ReadOnlyFeature conversion copy the strings into a fresh Feature with no
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class Feature : List<string>, IFeature
    {
        /// <summary>
        /// 当特性发生变化时触发
        /// </summary>
        public event Action? OnFeatureChanged;

        public Feature() { }

        /// <summary>
        /// Takes the text of each SingleFeature and hands the sequence to the collection
        /// constructor, so duplicate texts are kept as given.
        /// </summary>
        public Feature(params SingleFeature[] singleFeatureList) : this(singleFeatureList.Select(x => x.FeatureText))
        {
        }

        internal Feature(IEnumerable<string> collection) : base(collection)
        {
        }

        /// <summary>
        /// Capacity 1 fits the single string added right after.
        /// </summary>
        internal Feature(string feature) : base(1)
        {
            this.Add(feature);
        }

        /// <summary>
        /// 添加文档特性
        /// </summary>
        /// <param name="features"></param>
        public void Inclusive(params Feature[] features)
        {
            foreach (var feature in features)
            {
                foreach (var s in feature)
                {
                    TryAdd(s);
                }
            }

            // Fires even when every string was already present, so subscribers cannot assume the
            // contents changed.
            OnFeatureChanged?.Invoke();
        }

        /// <summary>
        /// 添加文档特性
        /// </summary>
        /// <param name="features"></param>
        public void Inclusive(params IFeature[] features)
        {
            foreach (var feature in features)
            {
                foreach (var s in feature)
                {
                    TryAdd(s);
                }
            }

            OnFeatureChanged?.Invoke();
        }

        /// <summary>
        /// Contains is a linear scan, so a merge costs the existing count times the incoming
        /// strings. Strings added through the constructors or base List methods skip this check.
        /// </summary>
        private void TryAdd(string featureText)
        {
            if (!this.Contains(featureText))
            {
                this.Add(featureText);
            }
        }

        /// <summary>
        /// 排除文档特性
        /// </summary>
        /// <param name="features"></param>
        public void Exclusive(params Feature[] features)
        {
            foreach (var feature in features)
            {
                foreach (var s in feature)
                {
                    // List.Remove drops only the first equal string and ignores strings that are
                    // absent, so a duplicate added through a constructor or base Add leaves one
                    // copy behind.
                    this.Remove(s);
                }
            }

            OnFeatureChanged?.Invoke();
        }

        /// <summary>
        /// 排除文档特性
        /// </summary>
        /// <param name="features"></param>
        public void Exclusive(params IFeature[] features)
        {
            foreach (var feature in features)
            {
                foreach (var s in feature)
                {
                    this.Remove(s);
                }
            }

            OnFeatureChanged?.Invoke();
        }

        /// <summary>
        /// 是否包含特性
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        public bool HasFeature(Feature feature)
        {
            // An empty argument yields true, since there is nothing to miss.
            return feature.TrueForAll(this.Contains);
        }

        internal bool HasFeature(SingleFeature feature)
        {
            return this.Contains(feature.FeatureText);
        }
        internal bool HasFeature(string featureText)
        {
            return this.Contains(featureText);
        }

        /// <summary>
        /// 是否包含特性
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        public bool HasFeature(IFeature feature)
        {
            // The same instance trivially contains itself, which skips scanning every string
            // against this list.
            if (ReferenceEquals(feature,this))
            {
                return true;
            }

            return feature.All(Contains);
        }


        public Feature Clone()
        {
            // Copies the string references into a new list; subscribers stay with the original,
            // and later changes to either list do not affect the other.
            Feature newFeature = new Feature();
            newFeature.AddRange(this);
            return newFeature;
        }

        /// <summary>
        /// 转换 <see cref="ReadOnlyFeature"/>到 <see cref="Feature"/>
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        public static implicit operator Feature(ReadOnlyFeature feature)
        {
            // Builds a mutable copy, so changes to the result leave the ReadOnlyFeature untouched.
            var newSet = new Feature();
            newSet.AddRange(feature);

            return newSet;
        }
    }
}
