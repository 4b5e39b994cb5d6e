/*
 * Wraps one feature name as a feature with exactly one member, which it enumerates and prints.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class SingleFeature : IReadOnlyFeature
    {
        private readonly string _featureText;

        public SingleFeature(string featureText)
        {
            _featureText = featureText;
        }

        /// <summary>
        /// 功能描述
        /// </summary>
        public string FeatureText => _featureText;

        internal Feature ToFeature()
        {
            return new Feature(this.FeatureText);
        }


        /// <inheritdoc />
        public IEnumerator<string> GetEnumerator()
        {
            // Yields only once, which matches the Count of 1.
            yield return FeatureText;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary> 单个Feature </summary>
        public int Count => 1;

        /// <inheritdoc />
        public override string ToString() => FeatureText;

        /// <inheritdoc />
        public bool HasFeature(IFeature feature)
        {
            if( ReferenceEquals(feature, this) )
                return true;

            // True as soon as any name of the argument equals this text ordinally: text "b"
            // against {"a","b"} returns at the second name; an argument with no names gives false.
            foreach( var featureMember in feature )
                if( string.Equals(featureMember, FeatureText, StringComparison.Ordinal) )
                    return true;

            return false;
        }
    }
}
