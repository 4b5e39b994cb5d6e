/*
 * Combines feature names from single features or other features into one set of distinct strings
 * that can then only be read, counted or queried. The constructors fill the set, and HasFeature
 * checks whether another feature's names are all in it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary> 只读Feature，不支持添加单个Feature，只能组合Feature </summary>
    public class ReadOnlyFeature : IReadOnlyFeature
    {
        /// <summary>
        /// Runs the single-feature constructor first, then adds the names of readOnlyFeatureList;
        /// repeated names collapse in the set.
        /// </summary>
        internal ReadOnlyFeature(IEnumerable<ReadOnlyFeature> readOnlyFeatureList, params SingleFeature[] singleFeatureList) :
            this(singleFeatureList)
        {
            AddFeatureList(readOnlyFeatureList);
        }

        /// <summary>
        /// Field initializers run before any constructor body, so this set exists when the
        /// constructors above fill it.
        /// </summary>
        private readonly HashSet<string> features = new HashSet<string>();

        /// <summary> 只读Feature，不支持添加单个Feature，只能组合Feature </summary>
        public ReadOnlyFeature(params SingleFeature[] singleFeatureList)
        {
            foreach( var feature in singleFeatureList )
                features.Add(feature.FeatureText);
        }

        /// <summary> 只读Feature，不支持添加单个Feature，只能组合Feature </summary>
        public ReadOnlyFeature(params IFeature[] features)
        {
            AddFeatureList(features);
        }

        private void AddFeatureList(IEnumerable<IFeature> features)
        {
            foreach( var feature in features )
                AddFeature(feature);
        }

        private void AddFeature(IFeature feature)
        {
            // A feature is enumerated as its names, so a combined feature adds all of its names.
            foreach( var featureMember in feature )
                features.Add(featureMember);
        }

        /// <inheritdoc />
        public int Count => features.Count;

        /// <inheritdoc />
        public IEnumerator<string> GetEnumerator() => features.GetEnumerator();

        /// <inheritdoc />
        public bool HasFeature(IFeature feature)
        {
            if( ReferenceEquals(feature, this) )
                return true;

            // Every name must be present: {"a","b"} against {"a","b","c"} is true, {"a","d"}
            // false; an argument with no names gives true.
            return feature.All(Contains);
        }

        IEnumerator IEnumerable.GetEnumerator() => features.GetEnumerator();

        private bool Contains(string feature)
        {
            return features.Contains(feature);
        }
    }
}
