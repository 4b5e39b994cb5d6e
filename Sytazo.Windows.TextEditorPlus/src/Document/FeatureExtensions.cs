/*
 * Copies any IFeature into a new Feature, picking a route by runtime type and otherwise copying
 * its enumerated strings through the internal collection constructor.
 */
namespace Sytazo.Windows.TextEditorPlus.Document
{
    internal static class FeatureExtensions
    {
        public static Feature Clone(this IFeature feature)
        {
            return feature switch
            {
                Feature f              => f.Clone(),
                SingleFeature singleFeature => singleFeature.ToFeature(),
                ReadOnlyFeature r           => (Feature)r,
                _ => new Feature(feature)
            };
        }
    }

}
