/*
 * Stores CompoundType values by letting the value produce its own node, named after the member and
 * marked as a storable type. Parsing creates an instance of the requested type and has it read the
 * node directly, without a wrapper.
 */
using System;
using System.Reflection;
using Sytazo.Storage.Standard;

namespace Sytazo.Storage.AdvancedSaveInfos
{
    public class CompoundNodeParser: StorableNodeParserBase<CompoundType>
    {
        private readonly Func<IReferenceManager> _getReferenceManager;

        public CompoundNodeParser(Func<IReferenceManager> getReferenceManager)
        {
            _getReferenceManager = getReferenceManager;
        }

        protected override CompoundType DoParse(StorableNode node, Type type, PropertyInfo property)
        {
            // Parsing sets no reference manager on the new instance, unlike deparsing.
            var compoundType = (CompoundType) Activator.CreateInstance(type);
            compoundType.Parse(node);
            return compoundType;
        }

        protected override void DoDeparse(string name, CompoundType value, StorableNode node, PropertyInfo property)
        {
            // The name is set before Deparse so the produced node carries the member name.
            value.Name = name;
            value.SetReferenceManager(_getReferenceManager.Invoke());
            var typeStorableNode = value.Deparse();
            typeStorableNode.IsStorableType = true;
            typeStorableNode.IsDeltaSupported = property == null || property.GetMemberIsDeltaSupported();
            node.AddChild(typeStorableNode);
        }
    }
}
