/*
 * Converts Standard.Uri members to string nodes. On write, the reference manager turns file paths
 * into stored ids; on read, it turns ids back into file paths.
 */
using System;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage.AdvancedSaveInfos
{
    public class UriNodeParser : NodeParserBase<Standard.Uri>
    {
        private readonly Func<IReferenceManager> _getReferenceManager;


        public UriNodeParser(Func<IReferenceManager> getReferenceManager)
        {
            _getReferenceManager = getReferenceManager;
        }

        protected override Standard.Uri DoParse(StorableNode node, Type type, PropertyInfo property)
        {
            // An unrecognized string is treated as a reference id. If the lookup fails it is used
            // as a raw path, and either way the result is a FileUri.
            var uri = Standard.Uri.Create(node.StringValue);
            if (uri == null)
                return _getReferenceManager.Invoke().TryGet(node.StringValue, out var path)
                    ? new FileUri(path)
                    : new FileUri(node.StringValue);

            // An IdUri that the reference manager resolves becomes a FileUri of the resolved path;
            // any other Uri is returned unchanged.
            return uri is Standard.IdUri && _getReferenceManager.Invoke().TryGet(uri.Value, out var value) ? new FileUri(value) : uri;
        }

        protected override void DoDeparse(string name, Standard.Uri uri, StorableNode node, PropertyInfo property)
        {
            // A FileUri is registered with the reference manager and written as an IdUri of the
            // returned id, so stored data holds ids rather than paths.
            if (uri is FileUri)
                uri = new Standard.IdUri(_getReferenceManager.Invoke().Add(uri.Value));

            var uriString = uri.Encode();
            node.AddChild(new StorableNode(name)
            {
                Value = uriString, IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported(),
                IsStorableType = true
            });
        }
    }
}
