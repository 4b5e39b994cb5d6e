/*
 * Shared constants: an entry file extension and an internal root node name.
 */
namespace Sytazo.Storage
{
    internal class CompoundDocumentContext
    {
        internal const string RelativeFileExtension = ".xml";
        internal const string InternalRootNode = "Internal_Root_Node";
    }
}
